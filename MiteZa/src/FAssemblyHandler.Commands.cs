/*
 * Toggles a view command between line projection and no projection, and on Refresh keeps its
 * active state in step with the session's projection mode.
 */
using System;

[MenuItem(CommandCategory.View, "Additionally you can switch to point-line mode to view supports as points connected by lines. It's worth noting that you can move nodes as well as line segments. Both will lead to connected parts being moved as well.", 0)]
internal sealed class SupportViewCommand : SetupBase
{
    public SupportViewCommand()
        : base(StringPool.GetString(313774820))
    {
        SetTag(StringPool.GetString(313704303));
        SetDescription(StringPool.GetString(313704303));
        SetItemType(typeof(DiagramSketch));
        SetKey(MiteZa.fservices.KeyService.FKey.F1 | MiteZa.fservices.KeyService.FKey.F3 | MiteZa.fservices.KeyService.FKey.F15 | MiteZa.fservices.KeyService.FKey.A | MiteZa.fservices.KeyService.FKey.Control);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetToolName()
    {
        return ResourceStrings.ResourceString313704303();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetToolDescription()
    {
        return ResourceStrings.ResourceString313704303();
    }

    protected override void OnChanged(System.EventArgs e)
    {
        base.OnChanged(e);
        // An active command switches projection off; an inactive one is first marked active and
        // then switches projection to line mode.
        if (this.IsActive())
        {
            this.RegisterSettings();
            PrintSession.ProjectionMode = ViewMode.None;
        }
        else
        {
            this.RegisterSettings();
            this.SetActive(true);
            PrintSession.ProjectionMode = ViewMode.Line;
        }
        // Runs after either branch, so option listeners hear of every toggle.
        MessageBus.GetInstance().Publish(new ToggleOptions());
    }

    public override void Refresh()
    {
        // Marks the command active when line mode was set elsewhere; any other mode leaves its
        // state untouched.
        if (PrintSession.ProjectionMode == ViewMode.Line)
        {
            this.SetActive(true);
        }
    }
}
