/*
 * Switches to paint mode. If a PaintToolController is already active, OnChanged only sets that
 * controller's mode to Paint. Otherwise it installs a new controller, and only when SetActiveTool
 * succeeds it publishes a ToggleOptions message.
 */
using System;

internal sealed class StartupPlugin : DocumentBase
{
    public StartupPlugin() : base(StringPool.GetString(313594508))
    {
        SetTag(StringPool.GetString(313726538));
        SetDescription(StringPool.GetString(313726538));
        SetItemType(typeof(DefaultStage2));
        SetCategory(ResourceStrings.ResourceString313708146());
    }

    public override string GetToolName()
    {
        return ResourceStrings.LocalizedString0072();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.LocalizedString0072();
    }

    protected override void OnChanged(EventArgs a)
    {
        base.OnChanged(a);
        // Returning early keeps the existing controller instead of replacing it, so this path
        // publishes no ToggleOptions message.
        if (PrintSession.IsActiveTool(typeof(PaintToolController)))
        {
            ((PaintToolController)PrintSession.ActiveTool).ApplyMode(DeviceRole.Paint);
            return;
        }
        if (PrintSession.SetActiveTool(new PaintToolController(DeviceRole.Paint, null, null), false))
        {
            MessageBus.GetInstance().Publish(new ToggleOptions(true, true, false, true, false, true));
        }
    }
}
