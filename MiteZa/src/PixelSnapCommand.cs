/*
 * A view command that flips the PixelSnap setting each time it is triggered, refreshes its own
 * look and publishes a toggle-options message. Refresh picks the checkerboard item type and icon
 * when snapping is on, and the plain grid ones when it is off. It also sets the active state, so
 * it can resync the command with the stored setting on its own.
 */
using System;

[MenuItem(CommandCategory.View, "With pixelsnap on the parts dragged on the build platform the boundingbox of a part automatically aligns to nearest pixel. ", 0)]
internal sealed class PixelSnapCommand : ViewBase
{
    public PixelSnapCommand() : base(StringPool.GetString(313594040))
    {
        SetTag(StringPool.GetString(313727628));
        SetDescription(StringPool.GetString(313697058));
        SetItemType(typeof(CheckerboardScene2));
        DefaultHeight = 1118;
    }

    public override string GetToolName()
    {
        return ResourceStrings.ResourceString313727628();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.ResourceString313697058();
    }

    protected override void OnChanged(EventArgs a)
    {
        base.OnChanged(a);
        // The setting is toggled before Refresh so that the icon and active state show the new
        // value.
        PrintSession.GetAppSettings().PixelSnap = !PrintSession.GetAppSettings().PixelSnap;
        Refresh();
        MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions(true, false, false, false, false, true));
    }

    public override void Refresh()
    {
        Type d = (PrintSession.GetAppSettings().PixelSnap ? typeof(CheckerboardScene2) : typeof(PlainGridScene));
        SetItemType(d);
        SkiaSharp.SKBitmap img;
        if (PrintSession.GetAppSettings().PixelSnap)
        {
            img = IconCache.GetIcon(typeof(CheckerboardScene2), null);
        }
        else
        {
            img = IconCache.GetIcon(typeof(PlainGridScene), null);
        }
        RaiseThumbnailChanged(img);
        SetActive(PrintSession.GetAppSettings().PixelSnap);
    }
}
