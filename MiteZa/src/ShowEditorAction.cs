/*
 * Switches the paint tool into Editor mode. An already active PaintToolController is simply
 * switched. Otherwise a new one is activated, and a ToggleOptions message is published only if
 * that activation succeeds.
 */
using System;

internal sealed class ShowEditorAction : DocumentBase
{
    public ShowEditorAction() : base(StringPool.GetString(313594584))
    {
        this.SetTag(StringPool.GetString(313726364));
        this.SetDescription(StringPool.GetString(313726364));
        this.SetItemType(typeof(SampleShapesDrawing));
        this.SetCategory(ResourceStrings.ResourceString313708146());
    }
    public override string GetToolName()
    {
        return ResourceStrings.LocalizedString0052();
    }
    public override string GetToolDescription()
    {
        return ResourceStrings.LocalizedString0052();
    }
    protected override void OnChanged(EventArgs a)
    {
        base.OnChanged(a);
        // Reusing the active controller keeps it in place and skips the ToggleOptions publish.
        if (PrintSession.IsActiveTool(typeof(PaintToolController)))
        {
            ((PaintToolController)PrintSession.ActiveTool).ApplyMode(DeviceRole.Editor);
            return;
        }
        if (PrintSession.SetActiveTool(new PaintToolController(DeviceRole.Editor, null, null), false))
        {
            // This runs only when SetActiveTool accepted the new controller.
            MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions(true, true, false, true, false, true));
        }
    }
}
