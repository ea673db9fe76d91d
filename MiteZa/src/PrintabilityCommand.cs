/*
 * Flips the application's DrawPrintibility setting each time this view command changes, but only
 * for the Eldera and ElderaLTE white labels or when a paid license is present. After the flip,
 * Refresh syncs the thumbnail icon, item type and active state to the setting, every loaded model
 * rebuilds its support renderer, and a ToggleOptions message is published.
 */
using System;
using System.Text;

[MenuItem(CommandCategory.View, "With the printability command you can detect and view under supported area's. They will highlight with a color different on your model. This is a coarse method to see if your model has enough supports.", 0)]
internal sealed class PrintabilityCommand : ViewBase
{
    public PrintabilityCommand() : base(StringPool.GetString(313594220))
    {
        SetTag(StringPool.GetString(313702547));
        SetDescription(StringPool.GetString(313702779));
        SetItemType(typeof(ArcAndDotDrawing));
    }

    public override string GetToolName()
    {
        return ResourceStrings.ResourceString313702547() + GetTenantLabel();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.ResourceString313702779() + GetTenantLabelNormalized();
    }

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);

        // The base handler always runs, but when the command is unsupported the toggle and
        // everything after it are skipped.
        if (!IsSupported()) return;

        var settings = PrintSession.GetAppSettings();
        // The flag is flipped before Refresh because Refresh reads it back to choose the icon and
        // the active state.
        settings.DrawPrintibility = !settings.DrawPrintibility;

        Refresh();

        foreach (MiteZa.objects.StlModel model in PrintSession.Models)
        {
            model.InitializeSupportRenderer();
        }

        MessageBus.GetInstance().Publish(new ToggleOptions(true, false, false, false, false, true));
    }

    public override bool IsSupported()
    {
        if (UiTheme.GetWhiteLabel() == MiteZa.WhiteLabel.Eldera || UiTheme.GetWhiteLabel() == MiteZa.WhiteLabel.ElderaLTE) return true;
        return HasPaidLicense();
    }

    public override void Refresh()
    {
        SkiaSharp.SKBitmap icon;

        // The icon and the item type follow the same flag: CircleArcSketch when it is off,
        // ArcShapeDemo when it is on.
        if (!PrintSession.GetAppSettings().DrawPrintibility)
        {
            icon = IconCache.GetIcon(typeof(CircleArcSketch), null);
        }
        else
        {
            icon = IconCache.GetIcon(typeof(ArcShapeDemo), null);
        }

        RaiseThumbnailChanged(icon);

        Type itemType;

        if (!PrintSession.GetAppSettings().DrawPrintibility)
        {
            itemType = typeof(CircleArcSketch);
        }
        else
        {
            itemType = typeof(ArcShapeDemo);
        }
        SetItemType(itemType);
        SetActive(PrintSession.GetAppSettings().DrawPrintibility);
    }
}
