/*
 * Menu toggle for showing slice lines of shallow parts. Each change flips the setting, refreshes
 * the icon, item type and active state, makes every model rebuild its support renderer, and
 * publishes a ToggleOptions message.
 */
using System;
using MiteZa.objects;
using SkiaSharp;

[MenuItem(CommandCategory.View,
    "This command allows you to view exact slice lines of shallow parts on the model. It helps you determine acceptable print positions if minimizing stair stepping is a goal.",
    0)]
internal sealed class ShallowPartsCommand : ViewBase
{
    public ShallowPartsCommand() : base(StringPool.GetString(313597367))
    {
        SetTag(StringPool.GetString(313705622));
        SetDescription(StringPool.GetString(313705837));
        SetItemType(typeof(CircleWithLinesIcon));
        DefaultHeight = 1114;
    }

    public override string GetToolName()
    {
        return ResourceStrings.LocalizedString0332();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.LocalizedString0352();
    }

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        // The setting is inverted, not set, so each change event switches the display between on
        // and off.
        PrintSession.GetAppSettings().CalculateShallowParts = !PrintSession.GetAppSettings().CalculateShallowParts;
        Refresh();
        // Every model in the session rebuilds its support renderer, so the changed setting also
        // takes effect on models that are already loaded.
        foreach (StlModel model in PrintSession.Models)
            model.InitializeSupportRenderer();
        // Publishes a ToggleOptions message with the first and last flags set, after the models
        // have been rebuilt.
        MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions(true,
            false, false, false, false, true));
    }

    public override void Refresh()
    {
        SKBitmap bitmap;
        // The lined circle icon is shown while the calculation is on, and the axis mark icon is
        // shown while it is off.
        if (PrintSession.GetAppSettings().CalculateShallowParts)
            bitmap = IconCache.GetIcon(typeof(CircleWithLinesIcon), null);
        else bitmap = IconCache.GetIcon(typeof(AxisMarkShape), null);
        RaiseThumbnailChanged(bitmap);
        SetItemType(PrintSession.GetAppSettings().CalculateShallowParts
            ? typeof(CircleWithLinesIcon)
            : typeof(AxisMarkShape));
        // The active state follows the setting, so the item looks pressed only while the
        // shallow-part lines are shown.
        SetActive(PrintSession.GetAppSettings().CalculateShallowParts);
    }
}
