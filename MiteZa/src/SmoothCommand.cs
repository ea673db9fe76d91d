/*
 * Registers a smoothing tool entry with its tag, description, icon type and category. On change it
 * tries to make a PointProbeTool active, passing ClearSmoothingFlag as its callback. If the tool
 * is accepted, the entry is highlighted and made active, and an ObjectSelectionView panel is
 * opened when the main form needs one. The callback later makes the entry inactive again.
 */
using System;

[MenuItem(CommandCategory.Mesh, "\r\nThis command allows you to smooth the mesh. You can either do that locally or use the function globally to smooth the entire mesh. \r\n", 0)]
internal sealed class SmoothCommand : DocumentBase
{
	public SmoothCommand()
		: base(StringPool.GetString(313781536))
	{
		SetTag(StringPool.GetString(313710924));
		SetDescription(StringPool.GetString(313710909));
		DefaultHeight = 1070;
		SetItemType(typeof(SmoothIcon));
		SetCategory(ResourceStrings.ResourceString185());
	}

	public override string GetToolName()
	{
		return ResourceStrings.LocalizedString1682();
	}

	public override string GetToolDescription()
	{
		return ResourceStrings.LocalizedString1692();
	}

	protected override void OnChanged(EventArgs e)
	{
		base.OnChanged(e);
		// When SetActiveTool returns false, the entry's highlight, active state and panel are all
		// left as they were.
		if (PrintSession.SetActiveTool(new PointProbeTool(new Action(ClearSmoothingFlag), null), false))
		{
			SetHighlighted(value: true);
			SetActive(value: true);
			if (AppBootstrap.GetMainForm().NeedsPanel<ObjectSelectionView>())
			{
				// The file is opened with the same pool string id that is used as the tag.
				Document document = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313710924), false);
				ObjectSelectionView view = new ObjectSelectionView(document);
				Attach(view, document);
			}
		}
	}

	/// <summary>
	/// Undoes only the active flag; the highlight set in OnChanged stays.
	/// </summary>
	public void ClearSmoothingFlag()
	{
		SetActive(value: false);
	}
}
