/*
 * Menu command that, when changed, disables toolbar items, marks itself active and points the main
 * scene view straight up for a top view.
 */
using System;
using MiteZa.fservices;

[MenuItem(CommandCategory.View, "Switch the view to top view.", 0)]
internal sealed class SwitchToTopViewCommand : ToolWindowBase
{
	public SwitchToTopViewCommand() : base(StringPool.GetString(313774523))
	{
		SetTag(StringPool.GetString(313732550));
		SetDescription(StringPool.GetString(313732550));
		SetItemType(typeof(PanelSceneSetup));
		// The shortcut is the bitwise combination of these key flags.
		SetKey(KeyService.FKey.Escape | KeyService.FKey.F1 | KeyService.FKey.F15 | KeyService.FKey.A | KeyService.FKey.Control);
	}

	public override string GetToolName()
	{
		return ResourceStrings.GetString065();
	}

	public override string GetToolDescription()
	{
		return ResourceStrings.GetString065();
	}

	protected override void OnChanged(EventArgs bae)
	{
		base.OnChanged(bae);
		DisableToolbarItems();
		SetActive(true);
		// Both the print session's mode and the view direction are set, keeping them aligned on
		// the top view.
		PrintSession.SupportMode = ViewMode2.Top;
		AppBootstrap.GetMainForm().SceneView.SetViewDirection(Vector32.Up);
	}
}
