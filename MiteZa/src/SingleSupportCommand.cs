/*
 * Menu command for placing single supports by hand. On activation it installs a batch tool action
 * whose hover, command and record callbacks all lead to PreviewSupport. PreviewSupport builds a
 * support into a scratch buffer and shows it as a preview. ApplySupports, also handed to the
 * action, rebuilds a support for every picked point and commits them model by model. The settings
 * panel opens only if the session accepts the tool, and HideSupportPanel clears the active flag.
 */
using MiteZa.fservices;
using System;
using MiteZa.objects;

[MenuItem(CommandCategory.Supports, "The single support is the most simple support. It has a foot, main column and connecting cylinder to the object. Select the object to place supports. When pressing enter you generate all meshes. When you select a single support you can edit it's properties.", 0)]
internal sealed partial class SingleSupportCommand : DocumentBase
{
	public SingleSupportCommand()
		: base(StringPool.GetString(313759597))
	{
		SetTag(StringPool.GetString(313735564));
		SetDescription(StringPool.GetString(313735564));
		SetItemType(typeof(BorderDrawing));
		SetKey(KeyService.FKey.Control | KeyService.FKey.A | KeyService.FKey.F15);
		SetModified(true);
		SetCategory(ResourceStrings.GetText051());
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override string GetToolName()
	{
		return ResourceStrings.GetText051();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override string GetToolDescription()
	{
		return ResourceStrings.GetText051();
	}

	protected override void OnChanged(EventArgs eventArgs)
	{
		base.OnChanged(eventArgs);
		// The three callbacks supply model, point and direction from different sources; only the
		// record path carries an id.
		ItemBatchAction action = new ItemBatchAction(ResourceStrings.GetText031(), ApplySupports, HideSupportPanel, true, 1, true);
		action.SetOnCommand(new Action<PathSegment>(ApplyFromSelection));
		// Hover payloads pass no id, so their preview does not hang from an existing member.
		action.SetOnPayload(new Action<ConnectionArgs>((ConnectionArgs args) => PreviewSupport(args.owner, args.startVector, args.endVector, null)));
		action.SetOnEvent(new Action<ObjectRecord>(ApplyFromRecord));
		// If the session refuses the tool, no panel opens and the command stays inactive.
		if (PrintSession.SetActiveTool(action, false))
		{
			SetHighlighted(true);
			SetActive(true);
			Document document = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313748856), true);
			// The panel edits the current profile's single-support settings, the same property
			// that both preview and apply read when building.
			AttachedObjectPanel2 panel = new AttachedObjectPanel2(document, mInitialRun: true, PrintSession.GetCurrentSupportProfile().SupportSingleSetting);
			AppBootstrap.GetMainForm().ActivateTool(panel, document, force: true);
		}
	}

	private void ApplyFromRecord(ObjectRecord createSupportStruct)
	{
		PreviewSupport(createSupportStruct.Model, createSupportStruct.PointA, createSupportStruct.PointB, createSupportStruct.Id);
	}

	public void ApplyFromSelection(PathSegment routableObject)
	{
		PreviewSupport(routableObject.Source, routableObject.Start, routableObject.End, null);
	}

	/// <summary>
	/// Hover preview of a single support under the point; with an id it hangs from that member of
	/// the existing structure.
	/// </summary>
	private void PreviewSupport(StlModel model, Vector32 point, Vector32 normal, Guid? id)
	{
		// A new buffer per call, so a preview never holds supports from earlier hovers.
		ItemBuffer buffer = new ItemBuffer();
		SingleSupportElement.BuildSupports(ref point, ref normal, id, PrintSession.GetCurrentSupportProfile().SupportSingleSetting, model, buffer, true, null);
		ManualSupportPlacement.Preview(buffer);
	}

	/// <summary>
	/// Builds a single support at every picked point and commits them per model.
	/// </summary>
	private void ApplySupports()
	{
		// One buffer per model group, so each model's supports go out together in one Commit call.
		foreach (var picks in ManualSupportPlacement.PicksByModel())
		{
			ItemBuffer buffer = new ItemBuffer();
			foreach (PickablePanel pick in picks)
			{
				// Copied to locals because BuildSupports takes them by ref; the pick itself stays
				// unchanged.
				Vector32 point = pick.anchor;
				Vector32 normal = pick.alignment;
				// Each pick's ParentId decides whether its support hangs from an existing member.
				SingleSupportElement.BuildSupports(ref point, ref normal, pick.ParentId, PrintSession.GetCurrentSupportProfile().SupportSingleSetting, picks.Key, buffer, false, null);
			}
			ManualSupportPlacement.Commit(picks.Key, buffer);
		}
	}

	public void HideSupportPanel()
	{
		// Clears only the active state; the highlight set in OnChanged is left alone.
		SetActive(false);
	}
}
