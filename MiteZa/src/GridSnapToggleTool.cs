/*
 * Toolbar toggle for grid snapping: each change event flips GridSnap in the shared app settings.
 * Refresh then swaps the item type and icon to match and marks the tool active, and a
 * ToggleOptions message is published on the message bus.
 */
#nullable enable
using System;
using SkiaSharp;

[MenuItem(CommandCategory.View, 
    "Gridsnap means when dragging objects they will snap to an invisible grid. You can define more gridsnap settings in the configuration ", 0)]
internal sealed class GridSnapToggleTool : ViewBase
{
    public GridSnapToggleTool() : base(StringPool.GetString(313774963))
    {
        SetTag(StringPool.GetString(313721779));
        SetDescription(StringPool.GetString(313751793));
        // Starts with the snap-on item type; Refresh must run for it to match the stored setting.
        SetItemType(typeof(CurveSamplePainter));
    }

    public override string GetToolName()
    {
        return ResourceStrings.LocalizedString089();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.LocalizedString090();
    }

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        // Flipped before Refresh so that the icon and active state read the new value.
        PrintSession.GetAppSettings().GridSnap = !PrintSession.GetAppSettings().GridSnap;
        Refresh();
        MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions(true, false, false, false, false, true));
    }

    public override void Refresh()
    {
        Type objectType = PrintSession.GetAppSettings().GridSnap ? typeof(CurveSamplePainter) : typeof(GrayShapesIcon);

        SetItemType(objectType);

        SKBitmap skImage;
        if (PrintSession.GetAppSettings().GridSnap)
        {
            skImage = IconCache.GetIcon(typeof(CurveSamplePainter), null);
        }
        else
        {
            skImage = IconCache.GetIcon(typeof(GrayShapesIcon), null);
        }
        RaiseThumbnailChanged(skImage);
        SetActive(PrintSession.GetAppSettings().GridSnap);
    }
}
