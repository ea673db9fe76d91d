/*
 * Registers a tool that builds multi sprues from manually picked points. When the tool changes,
 * OnChanged tries to make an ItemBatchAction the active tool, passing ApplyTool and ResetBusy as
 * its callbacks. If that succeeds, it marks this entry active and opens a settings panel.
 * ApplyTool produces one SprueMultiFeature per model and submits them all together as one
 * composite.
 */
using System;
using System.Linq;

internal sealed partial class StartupPanel : DocumentBase
{
	public override string GetToolName()
	{
		return ResourceStrings.LocalizedString1992();
	}

	public override string GetToolDescription()
	{
		return ResourceStrings.LocalizedString1992();
	}

	public StartupPanel()
		: base(StringPool.GetString(313601523))
	{
		SetTag(StringPool.GetString(313725206));
		SetDescription(StringPool.GetString(313725206));
		SetModified(true);
		SetItemType(typeof(FourStrokePattern));
		SetCategory(ResourceStrings.LocalizedString2012());
	}

	protected override void OnChanged(EventArgs e)
	{
		base.OnChanged(e);
		// The marking and the panel happen only if SetActiveTool accepts the new action.
		// ResetBusy, passed as a callback, clears the active flag again.
		if (PrintSession.SetActiveTool(new ItemBatchAction(ResourceStrings.GetText038(), ApplyTool, ResetBusy, true, 0, false), false))
		{
			SetHighlighted(true);
			SetActive(true);
			Document document = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313748856), true);
			AttachedObjectPanel2 panel = new AttachedObjectPanel2(document, true, PrintSession.GetAppSettings().SprueMulti2Settings);
			AppBootstrap.GetMainForm().ShowPanel(panel, document, true);
		}
	}

	/// <summary>
	/// The points picked on each model become one multi sprue: the picked surface normals give the
	/// directions its junctions stand off from the model, as for the bar sprue.
	/// </summary>
	public void ApplyTool()
	{
		CompositeNode composite = new CompositeNode();
		foreach (var picks in ManualSupportPlacement.PicksByModel())
		{
			// Each sprue receives the result of Clone on the shared settings rather than the
			// shared object itself.
			SprueMultiFeature sprue = new SprueMultiFeature(picks.Key, (MiteZa.objects.FSprueMulti2Settings)PrintSession.GetAppSettings().SprueMulti2Settings.Clone());
			// Anchors and alignments are projected from the same group in the same order, so index
			// i in both lists refers to the same pick.
			sprue.BuildSprueGeometry(picks.Select(p => p.anchor).ToList(), picks.Select(p => p.alignment).ToList());
			composite.Add(new ElementBinding(picks.Key, sprue));
		}
		// With no picks there are no children, and nothing is submitted.
		if (composite.HasChildren())
		{
			PrintSession.ActiveDocument.Submit(composite, false);
		}
	}

	public void ResetBusy()
	{
		SetActive(false);
	}
}
