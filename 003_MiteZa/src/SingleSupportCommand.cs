using MiteZa.fservices;
using System;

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

	/// <summary>
	/// Routes all three ways of placing a support (a path segment, a start and end pair with no
	/// fourth value, and a full record) into the same placement call, then opens the single support
	/// panel only if the session takes this tool as active.
	/// </summary>
	protected override void OnChanged(EventArgs eventArgs)
	{
		base.OnChanged(eventArgs);
		ItemBatchAction action = new ItemBatchAction(ResourceStrings.GetText031(), arao, HideSupportPanel, true, 1, true);
		action.SetOnCommand(new Action<PathSegment>(ApplyFromSelection));
		// Connection payloads carry no fourth value, so null is passed, the same as for a selected
		// segment.
		action.SetOnPayload(new Action<ConnectionArgs>((ConnectionArgs args) => aran(args.owner, args.startVector, args.endVector, null)));
		action.SetOnEvent(new Action<ObjectRecord>(ApplyFromRecord));
		// The handlers must be attached before the tool is activated so no input arrives without
		// them.
		if (PrintSession.SetActiveTool(action, false))
		{
			SetHighlighted(true);
			SetActive(true);
			Document document = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313748856), createNew: true);
			AttachedObjectPanel2 panel = new AttachedObjectPanel2(document, mInitialRun: true, PrintSession.GetCurrentSupportProfile().SupportSingleSetting);
			AppBootstrap.GetMainForm().lxj(panel, document, createNew: true);
		}
	}

	private void ApplyFromRecord(ObjectRecord createSupportStruct)
	{
		aran(createSupportStruct.Model, createSupportStruct.PointA, createSupportStruct.PointB, createSupportStruct.Id);
	}

	public void ApplyFromSelection(PathSegment routableObject)
	{
		aran(routableObject.Source, routableObject.Start, routableObject.End, null);
	}

	public void HideSupportPanel()
	{
		SetActive(false);
	}
}
