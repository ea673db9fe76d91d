/*
 * Cuts a mesh with an interactively placed plane. Activating the command creates a blocking plane
 * selection tool and asks the session to make it the active tool. Only on success is the command
 * highlighted and marked active. If the main form can open a PlaneSettingsView, a document is
 * opened for it and attached together with the view. The tool's enter action is wired to the view.
 * When the tool closes, it calls back OnPlaneCutClosed, which clears the active state.
 */
using System;

/// <summary>
///     Command for cutting meshes over a plane.
/// </summary>
[MenuItem(CommandCategory.Mesh,
    "\r\nThe plane cut command allows you to cut a mesh over a plane of choice. Click a part to place the cutting plane in the part.\r\nYou can use the buttons to preset the clipping plane in a certain direction. Additionally you can use the manipulator shown in the cutting plane to drag and move the plane.\r\n Additionally you can can choose to close the planar holes that are created.\r\n",
    0)]
internal sealed class PlaneCutCommand : DocumentBase
{
    /// <summary>
    ///     Defines the plane cut command including its name, description, icon and category.
    /// </summary>
    public PlaneCutCommand() : base(StringPool.GetString(313781596))
    {
        SetTag(StringPool.GetString(313727851));
        SetDescription(StringPool.GetString(313703467));
        SetItemType(typeof(RadialMarkerRenderer));
        SetCategory(ResourceStrings.ResourceString185());
    }

    public override string GetToolName()
    {
        return ResourceStrings.ResourceString313727851();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.ResourceString313703467();
    }

    protected override void OnChanged(EventArgs? eventArgs)
    {
        base.OnChanged(eventArgs);

        var tool = new PlaneSelectionTool(ResourceStrings.ResourceString313708395(), OnPlaneCutClosed);
        // Blocking is set before SetActiveTool, so the tool is registered with this mode already
        // on.
        tool.SetIsBlocking(true);

        // If the session refuses the tool, the command stays unhighlighted and inactive and no
        // panel is opened.
        if (PrintSession.SetActiveTool(tool, false))
        {
            SetHighlighted(true);
            SetActive(true);

            if (AppBootstrap.GetMainForm().CanOpenPanel<PlaneSettingsView>())
            {
                var document = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313727851), false);
                var view = new PlaneSettingsView(document);
                // Pressing enter in the tool raises the view's secondary click.
                tool.SetOnEnter(view.RaiseSecondaryClick);
                Attach(view, document);
            }
        }
    }

    /// <summary>
    ///     Reacts on the plane cut tool closing.
    /// </summary>
    public void OnPlaneCutClosed()
    {
        // Invoked by the tool passed OnPlaneCutClosed at construction.
        SetActive(false);
    }
}
