/*
 * Command for building star sprues from picked points. When the session accepts its tool, it opens
 * a panel bound to the app's star-sprue settings. ApplyStarSprue builds one sprue per model from
 * that model's picks and submits them to the active document together.
 */
using System;
using System.Linq;
using MiteZa.objects;

internal sealed partial class SprueStarSettingsCommand : DocumentBase
{
	public SprueStarSettingsCommand()
		: base(StringPool.GetString(313601644))
	{
		SetTag(StringPool.GetString(313711495));
		SetDescription(StringPool.GetString(313711495));
		SetModified(true);
		SetItemType(typeof(CornerMarkRenderer));
		SetCategory(ResourceStrings.LocalizedString2012());
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override string GetToolName()
	{
		return ResourceStrings.LocalizedString1962();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override string GetToolDescription()
	{
		return ResourceStrings.LocalizedString1962();
	}

	protected override void OnChanged(EventArgs eventArgs)
	{
		base.OnChanged(eventArgs);
		// This action gets no per-point callbacks, so no hover preview is wired here, unlike the
		// single-support tool.
		if (PrintSession.SetActiveTool(new ItemBatchAction(ResourceStrings.LocalizedString1962(), ApplyStarSprue, HideSettingsPanel, true, 0, false), false))
		{
			SetHighlighted(true);
			SetActive(true);
			Document document = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313748856), true);
			AttachedObjectPanel2 panel = new AttachedObjectPanel2(document, mInitialRun: true, PrintSession.GetAppSettings().SprueStarInternalSettings);
			AppBootstrap.GetMainForm().ActivateTool(panel, document, force: true);
		}
	}

	/// <summary>
	/// The points picked on each model become one star sprue joined at their centre.
	/// </summary>
	public void ApplyStarSprue()
	{
		CompositeNode composite = new CompositeNode();
		foreach (var picks in ManualSupportPlacement.PicksByModel())
		{
			// Each builder gets a clone, so later panel edits do not reach sprues already built.
			SprueStarBuilder star = new SprueStarBuilder(picks.Key, (FSprueStarInternalSettings)PrintSession.GetAppSettings().SprueStarInternalSettings.Clone());
			// Only pick anchors are used; pick alignment plays no part in a star sprue.
			star.BuildDiameterLayout(picks.Select(p => p.anchor).ToList());
			composite.Add(new ElementBinding(picks.Key, star));
		}
		// With no picked models the composite stays empty and nothing is submitted.
		if (composite.HasChildren())
		{
			// One submit covers every model's sprue at once.
			PrintSession.ActiveDocument.Submit(composite, false);
		}
	}

	public void HideSettingsPanel()
	{
		// Clears only the active state; the highlight set in OnChanged is left alone.
		SetActive(false);
	}
}
