/*
 * Menu command that opens the thin-support import settings dialog. When the dialog is confirmed,
 * it copies the applied thickness and file suffix into its public fields, sets IsImported and
 * raises a change on the Import toolbar command.
 */
using MiteZa.fsettings;
using System;

[MenuItem("Import magics thin supports", CommandCategory.File, "Import a set of files exported by Materialise magics with thin walled supports.", 0)]
internal sealed class ImportMagicsThinSupportsCommand : DocumentBase
{
	public bool IsImported;

	public float SupportThickness;

	/// <summary>
	/// Starts empty rather than null, so readers get a usable string before any dialog has been
	/// confirmed.
	/// </summary>
	public string SupportSuffix = string.Empty;

	public ImportMagicsThinSupportsCommand()
		: base(StringPool.GetString(313596891))
	{
		SetTag(StringPool.GetString(313694452));
		SetDescription(StringPool.GetString(313694452));
		SetCategory(ResourceStrings.ResourceText319());
		SetFrozen(true);
		SetItemType(typeof(PolygonIcon));
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override string GetToolName()
	{
		return ResourceStrings.ResourceText104();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override string GetToolDescription()
	{
		return ResourceStrings.ResourceText104();
	}

	protected override void OnChanged(EventArgs eventArgs)
	{
		base.OnChanged(eventArgs);
		// Nothing changes unless the dialog is confirmed; cancelling leaves IsImported and earlier
		// values as they were.
		if (SettingsDialog.ShowAndConfirm(ItemContainer.Printer, SettingsFormat.MaterialiseMagicsThinSupports, PrintSession.GetAppSettings().ImportSupportSettings))
		{
			// The confirmed values come from what the workspace's Apply returns, cast to the
			// import-support settings type.
			FImportSupportSettings support = (FImportSupportSettings)(object)AppBootstrap.GetWorkspace().Apply();
			SupportThickness = support.SupportFilesThickness;
			SupportSuffix = support.SupportFilesSuffix;
			IsImported = true;
			// Raised only after the fields are set, so handlers of Import see the new thickness
			// and suffix.
			ToolbarCommands.Import.RaiseChanged();
		}
	}
}
