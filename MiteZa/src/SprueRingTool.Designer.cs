using System;
using System.Linq;
using MiteZa.objects;

internal sealed partial class SprueRingTool : DocumentBase
{
	public SprueRingTool()
		: base(StringPool.GetString(313601436))
	{
		SetTag(StringPool.GetString(313725417));
		SetDescription(StringPool.GetString(313725417));
		SetModified(true);
		SetItemType(typeof(ShapeScene));
		SetCategory(ResourceStrings.LocalizedString2012());
	}

	public override string GetToolName()
	{
		return ResourceStrings.LocalizedString2002();
	}

	public override string GetToolDescription()
	{
		return ResourceStrings.LocalizedString2002();
	}

	protected override void OnChanged(EventArgs e)
	{
		base.OnChanged(e);
		if (PrintSession.SetActiveTool(new ItemBatchAction(ResourceStrings.LocalizedString2002(), Execute, ReleaseLock, true, 0, false), false))
		{
			SetHighlighted(true);
			SetActive(true);
			Document document = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313748856), true);
			AttachedObjectPanel2 value = new AttachedObjectPanel2(document, true, PrintSession.GetAppSettings().SprueRingSettings);
			AppBootstrap.GetMainForm().ActivateTool(value, document, true);
		}
	}

	/// <summary>
	/// The points picked on each model become one ring sprue around their centre.
	/// </summary>
	public void Execute()
	{
		CompositeNode composite = new CompositeNode();
		foreach (var picks in ManualSupportPlacement.PicksByModel())
		{
			SprueRingElement ring = new SprueRingElement(picks.Key, (FSprueRingSettings)PrintSession.GetAppSettings().SprueRingSettings.Clone());
			ring.BuildRingSegments(picks.Select(p => p.anchor).ToList());
			composite.Add(new ElementBinding(picks.Key, ring));
		}
		if (composite.HasChildren())
		{
			PrintSession.ActiveDocument.Submit(composite, false);
		}
	}

	public void ReleaseLock()
	{
		SetActive(false);
	}
}
