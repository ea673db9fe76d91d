/*
 * Menu command in the View category that switches the canvas to a left view; the constructor sets
 * its tag, description, icon painter and key binding.
 */
using System;

[MenuItem(CommandCategory.View, "Switch the view to left view.", 0)]
internal sealed class SwitchLeftViewCommand : ToolWindowBase
{
	public SwitchLeftViewCommand() : base(StringPool.GetString(313774566))
	{
		SetTag(StringPool.GetString(313728386));
		SetDescription(StringPool.GetString(313728386));
		SetItemType(typeof(RectangleIconPainter));
		SetKey(MiteZa.fservices.KeyService.FKey.Escape | MiteZa.fservices.KeyService.FKey.F1 | MiteZa.fservices.KeyService.FKey.F7 | MiteZa.fservices.KeyService.FKey.A | MiteZa.fservices.KeyService.FKey.Control);
	}
	public override string GetToolName() => ResourceStrings.ResourceText016();

	public override string GetToolDescription() => ResourceStrings.ResourceText016();

	/// <summary>
	/// After the base handling, disables toolbar items, marks this command active, records the Left
	/// mode on PrintSession and points the canvas view along negative X.
	/// </summary>
	protected override void OnChanged(EventArgs e)
	{

		base.OnChanged(e);
		DisableToolbarItems();

		SetActive(true);
		PrintSession.SupportMode = ViewMode2.Left;
		AppBootstrap.GetMainForm().Canvas.SetViewDirection(-Vector32.UnitX);
	}
}
