/*
 * Switches the view to front: when the change event fires it disables toolbar items, marks itself
 * active, sets support mode to front and points the main viewport along the negated front vector.
 */
using System;

[MenuItem(CommandCategory.View, "Switch the view to front view.", 0)]
internal sealed class SwitchToFrontViewCommand : ToolWindowBase
{
    public SwitchToFrontViewCommand() : base(StringPool.GetString(313774476))
    {
        SetTag(StringPool.GetString(313721844));
        SetDescription(StringPool.GetString(313721844));
        SetItemType(typeof(ColorBandShape));
        // The key flags are combined with bitwise OR into one key value.
        SetKey(MiteZa.fservices.KeyService
            .FKey.Escape | MiteZa.fservices.KeyService.FKey.F3 |
                                    MiteZa.fservices.KeyService.FKey.A |
                                    MiteZa.fservices.KeyService.FKey.Control);
    }

    /// <summary>
    /// Name and description return the same localized string.
    /// </summary>
    public override string GetToolName()
    {
        return ResourceStrings.LocalizedString035();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.LocalizedString035();
    }

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        DisableToolbarItems();
        SetActive(true);
        PrintSession.SupportMode = ViewMode2.Front;
        AppBootstrap.GetMainForm().Viewport.SetViewDirection(-Vector32.Front);
    }
}
