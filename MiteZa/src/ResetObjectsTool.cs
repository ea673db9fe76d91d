/*
 * Defines a non-draggable tool whose ResetObjects method shows each given model for layer 0 and
 * then notifies listeners of a selection change and of new option toggles.
 */
using MiteZa.objects;

using System;
using System.Collections.Generic;

internal sealed class ResetObjectsTool : DocumentBase
{
    public ResetObjectsTool() : base(StringPool.GetString(313594379))
    {
        base.SetTag(StringPool.GetString(313594607));
        SetDescription(StringPool.GetString(313594607));
        SetCategory(ResourceStrings.ResourceString313708146());
        SetDraggable(false);
    }

    /// <summary>
    /// Only forwards to the base; ResetObjects is not called from here.
    /// </summary>
    protected override void OnChanged(EventArgs a)
    {
        base.OnChanged(a);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetToolName()
    {
        return StringPool.GetString(313594607);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetToolDescription()
    {
        return StringPool.GetString(313594607);
    }


    public void ResetObjects(List<StlModel> models)
    {
        // An empty list skips the loop but both messages are still sent; a null list throws
        // NullReferenceException here.
        foreach (var model in models)
        {
            model.ShowForLayer(0);
        }
        MessageBus.GetInstance().EnqueueUnique<SelectionChangedMessage>(new SelectionChangedMessage());
        MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions(true, true, false, true, false, true));
    }
}
