/*
 * Provides a toggle that flips the global DrawCrossSection setting each time it changes. Refresh
 * then rebuilds the icon, item type and active state from that setting. Finally a ToggleOptions
 * message is published for other listeners.
 */
using System;
using SkiaSharp;

[MenuItem(CommandCategory.View, "With this tool you can toggle to fill in the cross section or to leave it empty and look inside your mesh. ", 0)]
internal sealed class CrossSectionTool : ViewBase
{
    public CrossSectionTool()
        : base(StringPool.GetString(313774941))
    {
        this.SetTag(StringPool.GetString(313706426));
        this.SetDescription(StringPool.GetString(313706426));
        this.SetItemType(typeof(BackgroundLayer));
    }

    public override string GetToolName()
    {
        return ResourceStrings.LocalizedString0672();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.LocalizedString0672();
    }

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        // Reads and writes the shared setting directly, so every change event inverts it. Two
        // changes in a row restore the original value.
        PrintSession.GetAppSettings().DrawCrossSection = !PrintSession.GetAppSettings().DrawCrossSection;
        // Must run after the flip so the icon, item type and active flag show the new value.
        this.Refresh();
        MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions(true, false, false, false, false, true));
    }

    public override void Refresh()
    {
        SKBitmap icon;
        if (PrintSession.GetAppSettings().DrawCrossSection)
        {
            icon = IconCache.GetIcon(typeof(GrayArcPlacementGuide), null);
        }
        else
        {
            icon = IconCache.GetIcon(typeof(BackgroundLayer), null);
        }
        this.RaiseThumbnailChanged(icon);
        Type itemType = PrintSession.GetAppSettings().DrawCrossSection ? typeof(GrayArcPlacementGuide) : typeof(BackgroundLayer);
        this.SetItemType(itemType);
        // The active state is the inverse of the setting: the tool is active while the cross
        // section is not drawn.
        this.SetActive(!PrintSession.GetAppSettings().DrawCrossSection);
    }
}
