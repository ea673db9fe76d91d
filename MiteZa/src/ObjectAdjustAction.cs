/*
 * Base tool command whose helper adds a height offset to the models shown in the current view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.objects;

/// <summary>
/// Tool command that applies a height offset to the models in view.
/// </summary>
internal class ObjectAdjustAction : DocumentBase
{
    public ObjectAdjustAction(string name) : base(name)
    {
    }

    public override string GetToolName()
    {
        return ResourceStrings.ResourceText194();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.ResourceText194();
    }

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
    }

    protected void ApplyScaleToVisible(float value)
    {
        // A category of 0 means there is nothing to adjust: the selection warning is shown and no
        // model or session state is touched.
        if (PrintSession.GetModelCountCategory() == 0)
        {
            SelectionHelper.ShowSelectionWarning();
            return;
        }
        // IsOrthographic is true only while the offsets are applied, and models whose mode isn't
        // ObjectKind.None are skipped.
        PrintSession.IsOrthographic = true;
        List<StlModel> models = PrintSession.GetModelsForView();
        foreach (StlModel model in models.Where(m => m.GetMode() == ObjectKind.None))
        {
            model.ApplyHeightOffset(value);
        }
        PrintSession.IsOrthographic = false;
        PrintSession.ApplyDocumentState(false);
    }
}
