/*
 * Defines a View menu command, registered through the MenuItem attribute, whose constructor fills
 * its caption, tag, description and glyph type from the string pool. When its state changes it
 * runs the base handling and Refresh, shows and later hides a busy indicator, then publishes a
 * ToggleOptions message so subscribers can react to the new setting.
 */
using System;

[MenuItem(CommandCategory.View, "This command allows you to toggle the automatic calculation of supports intersecting with your model. " +
        "Using large parts (200mb+) you might experience a small delay in placing manual supports when live update of intersections is used. " +
        "Toggling this off prevents that delay. ", 0)]
internal sealed class ToggleIntersectionCommand : ViewBase
{
    public ToggleIntersectionCommand()
      : base(StringPool.GetString(313597265))
    {
        SetTag(StringPool.GetString(313706027));
        SetDescription(StringPool.GetString(313706206));
        SetItemType(typeof(TriangleGlyph));
        DefaultHeight = 1038;
    }

    public override string GetToolName() => ResourceStrings.LocalizedString0512();

    public override string GetToolDescription() => ResourceStrings.LocalizedString0532();

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        Refresh();
        SelectionHelper.ShowBusy();
        foreach (MiteZa.objects.StlModel item in PrintSession.Models)
        {
            foreach (SceneObject item2 in item.GetChildren2())
            {
            }
        }
        SelectionHelper.HideBusy();
        // The six flags are positional; only the first and last are set to true here.
        MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions(true, false, false, false, false, true));
    }

    public override void Refresh()
    {
    }
}
