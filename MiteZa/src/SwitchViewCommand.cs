using System;
using MiteZa.fservices.KeyService;

/// <summary>
/// Represents a command that switches the view to the right view.
/// </summary>
[MenuItem(CommandCategory.View, "Switch the view to right view.", 0)]
internal sealed class SwitchViewCommand : ToolWindowBase
{
    /// <summary>
    /// Initializes a new instance of the SwitchViewCommand class with its texts, target type and key.
    /// </summary>
    public SwitchViewCommand()
    : base(StringPool.GetString(313774544))
    {
        // The tag and the description use the same string.
        SetTag(StringPool.GetString(313726174));
        SetDescription(StringPool.GetString(313726174));
        SetItemType(typeof(ViewTarget));
        // The key flags are combined with a bitwise OR into a single shortcut value.
        SetKey(FKey.Escape | FKey.F15 | FKey.A | FKey.Control);
    }

    /// <summary>
    /// Gets the name of the command.
    /// </summary>
    /// <returns>The name of the command.</returns>
    public override string GetToolName() => ResourceStrings.ResourceString313726174();

    /// <summary>
    /// Gets the description of the command.
    /// </summary>
    /// <returns>The description of the command.</returns>
    public override string GetToolDescription() => ResourceStrings.ResourceString313726174();

    /// <summary>
    /// Executes the command.
    /// </summary>
    /// <param name="e">The event data associated with the command execution.</param>
    protected override void OnChanged(EventArgs e)
    {
        // Run the base logic
        base.OnChanged(e);
        // Disable the toolbar items
        DisableToolbarItems();
        // Activate the command
        SetActive(true);
        // Update the view mode
        PrintSession.SupportMode = ViewMode2.RightView;
        // Switch the view direction
        AppBootstrap.GetMainForm().Viewport.SetViewDirection(Vector32.Right);
    }
}
