/*
 * Registers a locked command with a keyboard shortcut that shows the open-file dialog when
 * triggered, after the base handling of the change event.
 */
using System;

[MenuItem("Import",
CommandCategory.File,
"Import a file into the current document.", 0)]
sealed class ImportCommand : DocumentBase
{

	public ImportCommand() : base(StringPool.GetString(313759245))
	{
		SetTag(StringPool.GetString(313728090));
		SetDescription(StringPool.GetString(313728090));
		SetItemType(typeof(TrapezoidSketch));

		// The key flags are combined with bitwise OR into one shortcut value.
		SetKey(MiteZa.fservices.KeyService.FKey.F7 | MiteZa.fservices.KeyService.FKey.A | MiteZa.fservices.KeyService.FKey.Control);
		SetLocked(true);
		SetCategory(ResourceStrings.ResourceText319());
	}
	/// <summary>
	/// The tool name and the tool description return the same localized string.
	/// </summary>
	public override string GetToolDescription()
	{
		return ResourceStrings.LocalizedString164();
	}

	public override string GetToolName()
	{
		return ResourceStrings.LocalizedString164();
	}
	protected override void OnChanged(EventArgs a)
	{
		base.OnChanged(a);
		ToolbarCommands.OpenFile.ShowOpenDialog(true, false, null);
	}
}
