/*
 * Registers a View menu command bound to F7 that switches the session to filled rendering. On
 * change it resets feature flags, sets PrintSession.SliceMode to RenderPass.Filled, marks itself
 * active and publishes a ToggleOptions message.
 */
using System;

[MenuItem(CommandCategory.View, "Filled frame: draws the mesh including all triangles.", 0)]
internal sealed class FilledMeshView : SettingsPageBase
{
    public FilledMeshView() : base(StringPool.GetString(313774626))
    {
        // Tag and description use the same pool string.
        SetTag(StringPool.GetString(313745500));
        SetDescription(StringPool.GetString(313745500));
        SetItemType(typeof(PointCircleDrawing));
        SetKey(MiteZa.fservices.KeyService.FKey.F7);
    }

    public override string GetToolName()
    {
        return ResourceStrings.ResourceString329();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.ResourceString329();
    }

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        ResetFeatureFlags();
        PrintSession.SliceMode = RenderPass.Filled;
        SetActive(true);
        MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions(true, false, false, false, false, true));
    }
}
