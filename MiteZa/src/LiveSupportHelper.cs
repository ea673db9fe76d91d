/*
 * Menu toggle for the live support helper setting in the app settings. Each change flips the
 * setting, swaps the icon, item type and active state to match, and publishes a ToggleOptions
 * message.
 */
using System;
using SkiaSharp;

[MenuItem(CommandCategory.View,
    "The live support helper guides you in placing supports. It shows you a live preview of the support to place.",
    0)]
internal sealed class LiveSupportHelper : ViewBase
{
    public LiveSupportHelper()
        : base(StringPool.GetString(313595601))
    {
        SetTag(StringPool.GetString(313691632));
        SetDescription(StringPool.GetString(313715704));
        SetItemType(typeof(CrosshairGraphic));
    }

    public override string GetToolName()
    {
        return ResourceStrings.LocalizedString229();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.GetString041();
    }

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        // The setting is inverted, not set, so each change event switches it between on and off.
        PrintSession.GetAppSettings().LiveSupportHelp = !PrintSession.GetAppSettings().LiveSupportHelp;
        Refresh();
        // A default ToggleOptions message is published after the refresh, so the icon state
        // already matches the new setting.
        MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions());
    }

    public override void Refresh()
    {
        SKBitmap bitmap;
        // The off icon is shown when the setting is false, and the crosshair graphic is shown when
        // it is true.
        if (PrintSession.GetAppSettings().LiveSupportHelp == false)
        {
            bitmap = IconCache.GetIcon(typeof(SupportHelperOffIcon), null);
        }
        else
        {
            bitmap = IconCache.GetIcon(typeof(CrosshairGraphic), null);
        }

        RaiseThumbnailChanged(bitmap);
        SetItemType(PrintSession.GetAppSettings().LiveSupportHelp ? typeof(CrosshairGraphic) : typeof(SupportHelperOffIcon));
        // The active state always follows the setting, so the item appears pressed while the
        // helper is on.
        SetActive(PrintSession.GetAppSettings().LiveSupportHelp);
    }
}
