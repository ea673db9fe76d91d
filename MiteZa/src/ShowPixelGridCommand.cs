/*
 * A view command that switches the pixel grid on and off. The stored app setting is the single
 * source of truth: OnChanged flips it, and Refresh derives the icon, item type and active state
 * from it. The constructor starts with CheckerboardScene3 as the item type, and Refresh replaces
 * it to match the setting.
 */
using System;
using SkiaSharp;

[MenuItem(CommandCategory.View, "This command helps you to show the pixel grid over your build table. This helps you to align parts of your model precisely", 0)]
internal sealed class ShowPixelGridCommand : ViewBase
{
    public ShowPixelGridCommand()
    : base(StringPool.GetString(313597392))
    {
        SetTag(StringPool.GetString(313726755));
        SetDescription(StringPool.GetString(313706468));
        SetItemType(typeof(CheckerboardScene3));
        DefaultHeight = 1117;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetToolName()
    {
        return ResourceStrings.LocalizedString0642();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetToolDescription()
    {
        return ResourceStrings.LocalizedString0652();
    }

    /// <summary>
    /// The setting is inverted, not read from a checked state, so each change event flips it
    /// exactly once. Refresh must follow the flip so the icon, item type and active flag match the
    /// new value.
    /// </summary>
    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        PrintSession.GetAppSettings().ShowPixelGrid = !PrintSession.GetAppSettings().ShowPixelGrid;
        Refresh();
        // Clears LabelsBuilt so the overlay renderer's labels are no longer treated as current
        // after the grid changes.
        BuildOverlayRenderer.LabelsBuilt = false;
        MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions(true, false, false, false, false, true));
    }

    /// <summary>
    /// Example: with ShowPixelGrid true, both the icon and the item type use CheckerboardScene3 and
    /// the command becomes active. With it false, both use CheckerboardScene and the command
    /// becomes inactive.
    /// </summary>
    public override void Refresh()
    {
        SKBitmap icon;

        if (!PrintSession.GetAppSettings().ShowPixelGrid)
        {
            icon = IconCache.GetIcon(typeof(CheckerboardScene), null);
        }
        else
        {
            icon = IconCache.GetIcon(typeof(CheckerboardScene3), null);
        }
        RaiseThumbnailChanged(icon);

        Type itemType;
        if (!PrintSession.GetAppSettings().ShowPixelGrid)
        {
            itemType = typeof(CheckerboardScene);
        }
        else
        {
            itemType = typeof(CheckerboardScene3);
        }
        SetItemType(itemType);
        SetActive(PrintSession.GetAppSettings().ShowPixelGrid);
    }
}
