using MiteZa;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

/// <summary>
/// Periodically take a snapshot, save it in the specified folder.
/// Offer to load the newest snapshot file.
/// </summary>
internal static class AutoSaveService
{
	private static System.Threading.Timer autoSaveTimer;
	public static bool SaveInProgress = false;
	private static DateTime baseDate = new DateTime(2000, 1, 1);
	private static int intervalMinutes = 5;
	private static bool timerRunning = false;
	private static string autoSaveFolder = string.Empty;
	private static long lastSaveTime = 0;



	/// <summary>
	/// Loads settings, arms the timer, offers a snapshot restore, then subscribes to settings
	/// changes. The first tick comes one full interval after start.
	/// </summary>
	public static void Start()
	{
		autoSaveFolder = AppBootstrap.GetAppDataFolder() + "\\Autosave\\" + FileSystemUtils.GetDirectorySeparator();

		if (!string.IsNullOrWhiteSpace(PrintSession.GetAppSettings().AutoSaveFolder))
		{ autoSaveFolder = PrintSession.GetAppSettings().AutoSaveFolder; }

		if (PrintSession.GetAppSettings().AutoSave)
		{
			intervalMinutes = PrintSession.GetAppSettings().AutoSaveEveryMinutes;

			// The period equals the due time, so ticks repeat every interval. Zero or negative
			// minutes from settings would make TimeSpan.FromMinutes give a value the timer treats
			// differently.
			autoSaveTimer = new System.Threading.Timer(callback: OnTimerTick, null,
				dueTime: TimeSpan.FromMinutes(intervalMinutes), period: TimeSpan.FromMinutes(intervalMinutes));
			timerRunning = true;
		}

		OfferSnapshotRestore();

		EventBus bus = MessageBus.GetInstance();
		bus.Subscribe<RefreshEvent>(OnSettingsChanged, default(Guid));
	}


	/// <summary>
	/// Check whether there is a newer version of the Snapshot to which everyone should roll forward.
	/// </summary>
	private static void OfferSnapshotRestore()
	{
		if (!Directory.Exists(autoSaveFolder)) { return; }

		DirectoryInfo di = new DirectoryInfo(autoSaveFolder);
		// Only this service's snapshots count; other files in the folder are neither offered nor deleted.
		FileInfo[] files = di.GetFiles().Where(IsSnapshot).ToArray();
		if (files.Length == 0) { return; }

		// Files, by default, are from the Old to Newest (by time created). We want the Newest first.
		files = files.OrderByDescending(a => a.Name).ToArray();
		FileInfo fi = files[0];

		// Only the newest snapshot is offered; older snapshots never are.
		if (!fi.Extension.Equals(UiTheme.GetVendorName()))
		{
			//Wrong file extension.
			return;
		}

		if (!long.TryParse(Path.GetFileNameWithoutExtension(fi.Name), out long fiTicks))
		{
			// Name is not a date/not from this service.
			return;
		}

		DateTime fiTimeCreated = UnixTimeConverter.FromUnixTime(fiTicks);

		string warnMessage = ResourceStrings.ResourceString313702316() + Environment.NewLine + Environment.NewLine;

		warnMessage += ResourceStrings.ResourceString317() + StringPool.GetString(313761014) + fiTimeCreated.ToShortTimeString()
			+ " on " + fiTimeCreated.ToShortDateString() + Environment.NewLine;
		
		warnMessage += fi.FullName + Environment.NewLine;

		// Declining deletes the snapshots in the folder.
		if (!AppBootstrap.GetLogger().Confirm(warnMessage, ResourceStrings.ResourceString313702345()))
		{
			// Restoring not wanted. Remove the snapshots.
			ClearSnapshots();
			return;
		}
		else
		{
			// Snapshots are cleared only once the import completes, so a failed import may leave
			// them in place.
			FileImportExport.ImportFile(fi.FullName, false, false, true, false, OnImportCompleted);
		}
	}


	private static void OnImportCompleted(ImporterBase importer)
	{
		ClearSnapshots();
	}


	private static void OnSettingsChanged(RefreshEvent refreshEvent)
	{
		// A new folder is taken only if it already exists, and the old folder is cleared before
		// the switch.
		if (!string.IsNullOrWhiteSpace(PrintSession.GetAppSettings().AutoSaveFolder)
		&& PrintSession.GetAppSettings().AutoSaveFolder != autoSaveFolder
		&& Directory.Exists(PrintSession.GetAppSettings().AutoSaveFolder))
		{
			ClearSnapshots();
			autoSaveFolder = PrintSession.GetAppSettings().AutoSaveFolder;
			DebugDraw.LogDebugOutput("Autosave folder: " + autoSaveFolder);
		}

		if (PrintSession.GetAppSettings().AutoSave != timerRunning)
		{
			if (timerRunning)
			{
				autoSaveTimer.Dispose();
				timerRunning = false;
				DebugDraw.LogDebugOutput("Periodic Autosave has been stopped.");
			}
			else
			{
				intervalMinutes = PrintSession.GetAppSettings().AutoSaveEveryMinutes;
				// Enabling autosave saves at once, since the due time is zero.
				autoSaveTimer = new System.Threading.Timer(callback: OnTimerTick, null,
					dueTime: TimeSpan.Zero, period: TimeSpan.FromMinutes(intervalMinutes));
				timerRunning = true;
				DebugDraw.LogDebugOutput("Periodic Autosave has been started every " + intervalMinutes.ToString() + " minutes. Folder: " + autoSaveFolder);
			}
		}
		else if (timerRunning)
		{
			if (PrintSession.GetAppSettings().AutoSaveEveryMinutes != intervalMinutes)
			{
				intervalMinutes = PrintSession.GetAppSettings().AutoSaveEveryMinutes;
				// Changing the interval also triggers an immediate save.
				autoSaveTimer.Change(dueTime: TimeSpan.Zero, period: TimeSpan.FromMinutes(intervalMinutes));

				DebugDraw.LogDebugOutput("Periodic Autosave has been changed to " + intervalMinutes.ToString() + " minutes. Folder: " + autoSaveFolder);
			}
		}
	}


	public static void FlushSave()
	{
		ClearSnapshots();
	}


	private static void ClearSnapshots()
	{
		// Every exception is swallowed, so a folder that cannot be cleared leaves files behind
		// without notice.
		if (string.IsNullOrWhiteSpace(autoSaveFolder)) { return; }

		try
		{
			if (!Directory.Exists(autoSaveFolder)) { return; }

			foreach (FileInfo fi in new DirectoryInfo(autoSaveFolder).GetFiles().Where(IsSnapshot))
			{
				fi.Delete();
			}
		}
		catch (Exception)
		{
		}
	}


	/// <summary>
	/// A snapshot is named by its Unix time with the vendor extension, as SaveSnapshot names it.
	/// </summary>
	private static bool IsSnapshot(FileInfo fi)
	{
		return fi.Extension.Equals(UiTheme.GetVendorName()) && long.TryParse(Path.GetFileNameWithoutExtension(fi.Name), out _);
	}


	/// <summary>
	/// Periodically check whether we should save.
	/// </summary>
	private static void OnTimerTick(object? a)
	{
		// A tick that arrives while a save is running is skipped; the timer keeps running for the next one.
		if (SaveInProgress)
		{
			return;
		}


		try
		{
			// Save Sync
			SaveInProgress = true;
			string asdfTarget = autoSaveFolder;

			SaveSnapshot(asdfTarget);
		}
		catch (Exception)
		{
			return;
		}
		finally
		{
			SaveInProgress = false;
		}
	}


	private static void SaveSnapshot(string savingFolder)
	{
		string axpFileFullPath = string.Empty;

		
		// A document modified before the last save is skipped; equal times still save.
		if (PrintSession.ActiveDocument.lastChangeTicks < lastSaveTime)
		{
			// Do not autosave
			DebugDraw.LogDebugOutput("Autosave detected that no new model is present - won't create a new save file (duplicate).");
			return;
		}

		// Later archiving related tasks can be interesting to performance monitoring...
		var archivingStopwatch = new Stopwatch();
		archivingStopwatch.Start();
		long targetArchiveFileDate = UnixTimeConverter.UnixTimeNow();
		// Recorded before the save runs, so a failed save still counts as saved for the duplicate
		// check.
		lastSaveTime = targetArchiveFileDate;
			
		if (!savingFolder.EndsWith(FileSystemUtils.GetDirectorySeparator()))
		{
			savingFolder += FileSystemUtils.GetDirectorySeparator();
		}
			
		// The file name is the Unix time plus the vendor extension, the form the restore parses.
		axpFileFullPath = savingFolder + lastSaveTime.ToString() + UiTheme.GetVendorName();

		// Remove existing.
		ClearSnapshots();

		if (!Directory.Exists(savingFolder))
		{
			Directory.CreateDirectory(savingFolder);
		}


		ProjectFileSaver currentExport = new ProjectFileSaver(null, null, axpFileFullPath, false);
		

		// The saver is only activated when the filter returns objects; otherwise nothing is
		// written.
		if (FileOperationBase.GetFilteredObjects(false).Count > 0)
		{
			currentExport.SetActive(true);
		}

		archivingStopwatch.Stop();
	}
}
