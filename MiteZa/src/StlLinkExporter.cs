/*
 * Menu command that exports the current work to a file and stores which external program should
 * open it. Each OnChanged call runs PrepareExport with the current machine's StlLinkPath. If that
 * path is empty, the user may pick a program, which is saved to settings along with the Stl file
 * type. When the program file exists, the export folder is created and emptied and a GUID-named
 * file is exported. IsExportPending is then set, and OpenInStlLink later starts the stored program
 * with that file as its argument.
 */
using System.Diagnostics;
using MiteZa.fsettings;

[MenuItem(CommandCategory.Slice, "\nWith the Stl Link tool you can export your work as Stl mesh to other software that might be printer specific. The Stl Link tool can be setup in the machine workflow properties tab.", 0)]
internal sealed class StlLinkExporter : DocumentBase
{
	/// <summary>
	/// Set when an export starts; nothing in this class clears it again.
	/// </summary>
	public bool IsExportPending;

	/// <summary>
	/// This field and stlLinkExecutable stay empty until PrepareExport reaches the export step.
	/// </summary>
	private string exportFilePath = string.Empty;

	private string stlLinkExecutable = string.Empty;

	public StlLinkExporter()
		: base(StringPool.GetString(313601615))
	{
		SetTag(StringPool.GetString(313725347));
		SetDescription(StringPool.GetString(313710185));
		SetItemType(typeof(PolygonIconDrawing));
		SetCategory(ResourceStrings.ResourceString242());
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override string GetToolName()
	{
		return ResourceStrings.LocalizedString2252();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override string GetToolDescription()
	{
		return ResourceStrings.LocalizedString2272();
	}

	protected override void OnChanged(System.EventArgs a)
	{
		base.OnChanged(a);
		PrepareExport(PrintSession.GetCurrentMachine().StlLinkPath);
	}


	public void PrepareExport(string stlLinkPath)
	{
		// With no configured program the user is asked first; declining, or cancelling the picker,
		// returns without exporting.
		if (string.IsNullOrEmpty(stlLinkPath))
		{
			if (AppBootstrap.GetLogger().AskYesNo(ResourceStrings.LocalizedString2282(), ResourceStrings.LocalizedString0302()) == true)
			{
				FilePicker picker = new FilePicker(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313601592), true));
				picker.Update();
				if (!picker.Accepted || string.IsNullOrEmpty(picker.GetFileName()))
				{
					return;
				}
				PrintSession.GetCurrentMachine().StlLinkPath = picker.GetFileName();
				PrintSession.GetCurrentMachine().StlLinkFileType = StlLinkTyp.Stl;
				// Settings are saved at once so the picked program stays with this machine, and
				// the file type is reset to Stl at the same time.
				SettingsManager.SaveSettings(PrintSession.GetAppSettings(), string.Empty);
				stlLinkPath = picker.GetFileName();
			}
			else
			{
				return;
			}
		}
		if (System.IO.File.Exists(stlLinkPath))
		{
			string folder;
			try
			{
				// A folder error is shown with the exception message and stops the export before
				// any file is written.
				folder = GetExportFolder();
			}
			catch (System.Exception exception)
			{
				AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString216() + StringPool.GetString(313760837) + exception.Message);
				return;
			}
			// The extension is the file-type enum name in lower case, so Stl gives stl. The new
			// GUID keeps each export's name distinct.
			exportFilePath = folder + System.Guid.NewGuid().ToString() + StringPool.GetString(313757245) + PrintSession.GetCurrentMachine().StlLinkFileType.ToString().ToLower();
			stlLinkExecutable = stlLinkPath;
			IsExportPending = true;
			FileImportExport.ExportFile(exportFilePath, true, false);
		}
		else
		{
			AppBootstrap.GetLogger().ShowError(PrintSession.GetCurrentMachine().StlLinkPath + StringPool.GetString(313760837) + ResourceStrings.ResourceText270());
		}
	}

	/// <summary>
	/// Returns the app-data subfolder with a trailing separator, creating it if absent and emptying
	/// it so older export files do not pile up.
	/// </summary>
	private string GetExportFolder()
	{
		string folder = AppBootstrap.GetAppDataFolder() + StringPool.GetString(313601578) + FileSystemUtils.GetDirectorySeparator();
		FileSystemUtils.EnsureDirectoryExists(folder);
		FileSystemUtils.ClearDirectory(folder);
		return folder;
	}

	public void OpenInStlLink()
	{
		// With UseShellExecute false the stored path must name an executable directly; the export
		// path is escaped as a single argument.
		ProcessStartInfo startInfo = new ProcessStartInfo(stlLinkExecutable);
		if (!string.IsNullOrEmpty(exportFilePath))
		{
			startInfo.Arguments = FileSystemUtils.EscapeCommandLineArgument(exportFilePath, false);
		}
		startInfo.UseShellExecute = false;
		Process.Start(startInfo);
	}
}
