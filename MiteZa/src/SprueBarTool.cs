/*
 * Tool that, once triggered, registers an apply/hide action pair, opens a settings panel, and
 * turns the points picked on each model into bar sprues.
 */
using System;
using System.Linq;
using MiteZa.objects;

internal sealed partial class SprueBarTool : DocumentBase
{
	public SprueBarTool()
		: base(StringPool.GetString(313601310))
	{
		SetTag(StringPool.GetString(313725254));
		SetDescription(StringPool.GetString(313725254));
		SetModified(true);
		SetItemType(typeof(LineIconPainter));
		SetCategory(ResourceStrings.LocalizedString2012());
	}

	protected override void OnChanged(EventArgs e)
	{
		base.OnChanged(e);
		// The tool is marked active and the panel opens only if SetActiveTool accepts the new
		// action, which receives ApplyBar and HideBar as its callbacks.
		if (PrintSession.SetActiveTool(new ItemBatchAction(ResourceStrings.GetText016(), new Action(ApplyBar), new Action(HideBar), true, 0, false), false))
		{
			SetHighlighted(true);
			SetActive(true);
			Document document = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313748856), true);
			AttachedObjectPanel2 panel = new AttachedObjectPanel2(document, true, PrintSession.GetAppSettings().SprueBarSettings);
			AppBootstrap.GetMainForm().ActivateTool(panel, document, true);
		}
	}

	/// <summary>
	/// The points picked on each model, in pick order, become one bar sprue; the picked surface
	/// normals give the direction the junctions stand off from the model.
	/// </summary>
	public void ApplyBar()
	{
		CompositeNode composite = new CompositeNode();
		foreach (var picks in ManualSupportPlacement.PicksByModel())
		{
			// Each model's bar gets its own Clone of the shared settings; anchors and alignments
			// go in as two parallel lists in pick order.
			JunctionPathItem bar = new JunctionPathItem(picks.Key, (FSprueBarSettings)PrintSession.GetAppSettings().SprueBarSettings.Clone());
			bar.BuildJunctions(picks.Select(p => p.anchor).ToList(), picks.Select(p => p.alignment).ToList());
			composite.Add(new ElementBinding(picks.Key, bar));
		}
		// Nothing is submitted when no model had picks, so an empty composite never reaches the
		// document.
		if (composite.HasChildren())
		{
			PrintSession.ActiveDocument.Submit(composite, false);
		}
	}

	public void HideBar()
	{
		SetActive(false);
	}

	public override string GetToolName()
	{
		return ResourceStrings.LocalizedString1932();
	}

	public override string GetToolDescription()
	{
		return ResourceStrings.LocalizedString1932();
	}
}
