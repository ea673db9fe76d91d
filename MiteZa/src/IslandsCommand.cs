/*
 * Toolbar command that toggles whether islands are shown in the view and keeps its icon and active
 * state in step with that setting. Each change flips the shared app setting, refreshes the button,
 * rebuilds every loaded model's support renderer so it follows the new flag, and publishes a
 * toggle message on the bus.
 */
using System;
using System.Runtime.CompilerServices;
using SkiaSharp;

[MenuItem(CommandCategory.View, "Islands can cause failed parts. The draw island command shows the islands in your view when you orient the model. Consider adding extra drainage holes or a different orientation.", 0)]
internal sealed class IslandsCommand : ViewBase
{
	public IslandsCommand()
		: base(StringPool.GetString(313597196))
	{
		SetTag(StringPool.GetString(313726607));
		SetDescription(StringPool.GetString(313706126));
		SetItemType(typeof(PolygonIcon2));
		DefaultHeight = 1037;
	}

	[SpecialName]
	public override string GetToolName()
	{
		return ResourceStrings.LocalizedString0562();
	}

	[SpecialName]
	public override string GetToolDescription()
	{
		return ResourceStrings.LocalizedString0572();
	}

	protected override void OnChanged(EventArgs e)
	{
		base.OnChanged(e);
		// The flip must come before Refresh and the renderer rebuild, since both read the new
		// value.
		PrintSession.GetAppSettings().ShowIslands = !PrintSession.GetAppSettings().ShowIslands;
		Refresh();
		foreach (MiteZa.objects.StlModel datum in PrintSession.Models)
		{
			datum.InitializeSupportRenderer();
		}
		MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions(true, false, false, false, false, true));
	}

	public override void Refresh()
	{
		// Shown gives the PolygonIcon2 glyph, hidden gives ShapeDemo3; the item type below follows
		// the same rule.
		SKBitmap icon = ((!PrintSession.GetAppSettings().ShowIslands) ? IconCache.GetIcon(typeof(ShapeDemo3)) : IconCache.GetIcon(typeof(PolygonIcon2)));
		RaiseThumbnailChanged(icon);
		Type itemType = ((PrintSession.GetAppSettings().ShowIslands) ? typeof(PolygonIcon2) : typeof(ShapeDemo3));
		SetItemType(itemType);
		SetActive(PrintSession.GetAppSettings().ShowIslands);
	}
}
