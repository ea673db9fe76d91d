/*
 * A view command that switches the session to the normal projection mode. On change it registers
 * its settings, sets ProjectionMode to Normal, marks itself active and publishes a new
 * ToggleOptions message. Refresh re-activates it whenever the mode is still Normal.
 */
using System;

[MenuItem(CommandCategory.View, @"Normal view mode. Views supports as spheres and cylinders.", 0)]
internal sealed class ViewModeTool : SetupBase
{
    public ViewModeTool()
          : base("View")
    {
        SetTag("FlyView");
        SetDescription("FlyView");
        SetItemType(typeof(ArrowIcon2));
        SetExpanded(true);
        SetFrozen(true);
    }

    public override string GetToolName()
    {
        // The name and the description return the same localized string.
        return ResourceStrings.LocalizedString3182();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.LocalizedString3182();
    }
    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        RegisterSettings();
        PrintSession.ProjectionMode = ViewMode.Normal;
        SetActive(true);
        MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions());
    }



    public override void Refresh()
    {
        // Refresh only ever activates the tool. In any other mode it leaves the active state as it
        // is.
        if (PrintSession.ProjectionMode == ViewMode.Normal)
        {
            SetActive(true);
        }

    }
}
