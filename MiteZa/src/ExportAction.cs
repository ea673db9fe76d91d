/*
 * Tool command that, when triggered, puts the paint tool into export mode, either by switching an
 * active paint tool or by activating a new one.
 */
using System;

/// <summary>
/// Tool command that activates the paint tool in its export mode.
/// </summary>
internal sealed class ExportAction : DocumentBase
{
    public ExportAction() : base(StringPool.GetString(313594553))
    {
        SetTag(StringPool.GetString(313707035));
        SetDescription(StringPool.GetString(313707035));
        SetItemType(typeof(ArcSymbolDrawing));
        SetCategory(ResourceStrings.ResourceString313708146());
    }

    public override string GetToolName()
    {
        return ResourceStrings.LocalizedString0062();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.LocalizedString0062();
    }

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        // An already active paint tool only switches mode, so no new tool is created and no
        // options message is published.
        if (PrintSession.IsActiveTool(typeof(PaintToolController)))
        {
            ((PaintToolController)PrintSession.ActiveTool).ApplyMode(DeviceRole.Export);
            return;
        }
        // Options are published only when the new tool actually became active.
        if (PrintSession.SetActiveTool(new PaintToolController(DeviceRole.Export, null, null), false))
        {
            MessageBus.GetInstance().Publish(new ToggleOptions(true, true, false, true, false, true));
        }
    }
}
