/*
 * Registers a command that cannot be deleted and is offered for one white label only. When it
 * changes, it builds an EulaDialog and calls its Update.
 */
using MiteZa;
using System;

internal sealed class Renvatix3DCommand : DocumentBase
{
    public Renvatix3DCommand() : base(StringPool.GetString(313782128))
    {
        // Tag and description share one pooled string, and the tool name and description below
        // share one resource string.
        SetTag(StringPool.GetString(313748872));
        SetDescription(StringPool.GetString(313748872));
        SetItemType(typeof(CurveTestPattern));
        SetCategory(ResourceStrings.GetText005());
        SetDeletable(false);
    }

    public override string GetToolName()
    {
        return ResourceStrings.ResourceString210();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.ResourceString210();
    }

    /// <summary>
    /// Offered only under the Renvatix3D white label.
    /// </summary>
    public override bool IsSupported()
    {
        return UiTheme.GetWhiteLabel() == WhiteLabel.Renvatix3D;
    }

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        // The base handler runs first, and then the dialog is built from a resource entry and
        // updated.
        new EulaDialog(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313597566), true), true).Update();
    }
}
