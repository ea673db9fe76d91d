/*
 * A view-menu toggle that inverts the shared ShowCups setting on every change event. It then
 * rebuilds each session model's support renderer and publishes a ToggleOptions message. Refresh
 * reads the same setting to choose the icon, item type and active state, so the toggle's look
 * follows the current value.
 */
using System;
using SkiaSharp;
using MiteZa.objects;

[MenuItem(CommandCategory.View, "Cups can result in to high suction forces and poor surface finish. Consider adding extra drainage holes or a different orientation.", 0)]
internal sealed class CupsToggle : ViewBase
{
    public CupsToggle() : base(StringPool.GetString(313597287))
    {
        SetTag(StringPool.GetString(313741395));
        SetDescription(StringPool.GetString(313741377));
        SetItemType(typeof(PolygonSample));

        DefaultHeight = 1037;
    }

    public override string GetToolName()
    {
        return ResourceStrings.ResourceString143();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.ResourceString144();
    }

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        // The setting is flipped rather than set, so two change events restore it. Refresh must
        // run after the flip to show the new state.
        PrintSession.GetAppSettings().ShowCups = !PrintSession.GetAppSettings().ShowCups;
        Refresh();
        // The renderers are rebuilt only after the flip, so each one is built while the new
        // ShowCups value is in place.
        foreach (StlModel m in PrintSession.Models)
        {
            m.InitializeSupportRenderer();
        }
        MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions(true, false, false, false, false, true));
    }


    public override void Refresh()
    {
        SKBitmap image;
        // When cups are shown, the PolygonSample icon and type are used; when hidden, ShapeSketch
        // is used.
        if (!PrintSession.GetAppSettings().ShowCups)
        {
            image = IconCache.GetIcon(typeof(ShapeSketch), null);
        }
        else
        {
            image = IconCache.GetIcon(typeof(PolygonSample), null);
        }
        RaiseThumbnailChanged(image);
        SetItemType(PrintSession.GetAppSettings().ShowCups ? typeof(PolygonSample) : typeof(ShapeSketch));
        SetActive(PrintSession.GetAppSettings().ShowCups);
    }
}
