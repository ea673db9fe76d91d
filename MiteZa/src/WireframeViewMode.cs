/*
 * A View menu entry bound to F6 that switches the session to wireframe rendering when it changes.
 */
using MiteZa.fservices.KeyService;
using System;

[MenuItem(CommandCategory.View, "Wireframe: draws only the triangle borders.", 0)]
internal sealed class WireframeViewMode : SettingsPageBase
{
    public WireframeViewMode() : base(StringPool.GetString(313774655))
    {
        SetTag(StringPool.GetString(313719002));
        SetDescription(StringPool.GetString(313719002));
        SetItemType(typeof(FrontPanelLayout));
        SetKey(FKey.F6);
    }

    public override string GetToolName()
    {
        return ResourceStrings.GetString192();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.GetString192();
    }

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        // Feature flags are reset before the mode is set. The entry is then marked active, and a
        // ToggleOptions message is published on the message bus.
        ResetFeatureFlags();
        PrintSession.SliceMode = RenderPass.Wireframe;
        SetActive(true);
        MessageBus.GetInstance().Publish(new ToggleOptions(true, false, false, false, false, true));
    }
}
