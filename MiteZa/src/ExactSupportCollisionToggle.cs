/*
 * Menu command that flips the app-wide exact support-collision setting. On each change it toggles
 * the flag, updates the icon and active state, rebuilds every loaded model's support renderer and
 * publishes a ToggleOptions message. Refresh derives all of its visible state from the current
 * setting: the valve icon when the setting is on and the grid-plot icon when it is off.
 */
using MiteZa.objects;
using SkiaSharp;
using System;

[MenuItem(CommandCategory.View, "This command allows you to toggle the exact calculation of intersections from support structures with your part. For larger parts this calculation will be slower and can also be used from the 'print checks' command to run it just before printing.", 0)]
internal sealed class ExactSupportCollisionToggle : ViewBase
{
    public ExactSupportCollisionToggle() : base(StringPool.GetString(313597232))
    {
        SetTag(StringPool.GetString(313739639));
        SetDescription(StringPool.GetString(313739596));
        SetItemType(typeof(ValveIcon));
        DefaultHeight = 1042;
    }

    public override string GetToolName()
    {
        return ResourceStrings.GetText219();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.GetText220();
    }
    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        // The flag is flipped before Refresh, so the icon and active state that Refresh sets match
        // the new value.
        PrintSession.GetAppSettings().CalculateExactPartSupportCollision = !PrintSession.GetAppSettings().CalculateExactPartSupportCollision;
        Refresh();
        // Each model's support renderer is reinitialized after the flip, so it is built with the
        // updated setting.
        foreach (StlModel fStl in PrintSession.Models)
        {
            fStl.InitializeSupportRenderer();
        }
        MessageBus.GetInstance().Publish(new ToggleOptions(true, false, false, false, false, true));
    }
    public override void Refresh()
    {
        SKBitmap cacheUsedImage;
        // The thumbnail and the item type use the same mapping: on gives ValveIcon and off gives
        // GridPlotPreview.
        if (!PrintSession.GetAppSettings().CalculateExactPartSupportCollision)
        {
            cacheUsedImage = IconCache.GetIcon(typeof(GridPlotPreview), null);
        }
        else
        {
            cacheUsedImage = IconCache.GetIcon(typeof(ValveIcon), null);
        }
        RaiseThumbnailChanged(cacheUsedImage);
        Type cacheDrawingType;
        if (PrintSession.GetAppSettings().CalculateExactPartSupportCollision)
        {
            cacheDrawingType = typeof(ValveIcon);
        }
        else
        {
            cacheDrawingType = typeof(GridPlotPreview);
        }
        SetItemType(cacheDrawingType);
        // The command shows as active exactly when exact calculation is enabled.
        SetActive(PrintSession.GetAppSettings().CalculateExactPartSupportCollision);
    }
}
