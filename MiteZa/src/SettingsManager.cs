/*
 * Loads, saves, backs up and resets the application settings, which are kept as XML in the app
 * data folder, and downloads machine lists, machine definitions and support file lists from a
 * server. When the UI theme is locked, the settings file goes through CryptoHelper with the
 * white-label value; otherwise it is plain XML. LoadOrCreateSettings writes defaults if no file
 * exists, then loads, rotates backups and installs the result in PrintSession. If loading fails,
 * it sets the bad file aside and falls back to defaults. The three asynchronous downloads share
 * the busy flag and the stored callbacks, so one instance runs one download at a time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Xml.Serialization;
using MiteZa;
using MiteZa.code;
using MiteZa.fsettings;
using MiteZa.fsettings.workflow;

internal sealed class SettingsManager
{
    /// <summary>
    /// Completion callback stored by the most recent download start. It is invoked as (true, null,
    /// message) on failure and (false, result, null) on success.
    /// </summary>
    private CompletionCallback FSettingsLoadedFunction;

    /// <summary>
    /// Progress callback stored by the most recent download start. It is fed by
    /// client_DownloadProgressChanged for every download kind.
    /// </summary>
    private ProgressCallback ProgressFunction;

    /// <summary>
    /// Set when a download starts. It is cleared at the top of each completion handler, or in the
    /// catch when starting throws. While it is set, any Download* call returns at once without
    /// calling either callback.
    /// </summary>
    private bool IsBusy;

    /// <summary>
    /// Set only by LoadOrCreateSettings on a failed load. It then holds the resource message, the
    /// exception text and the path of the copy of the unreadable file.
    /// </summary>
    public static string LastError = string.Empty;

    /// <summary>
    /// Default settings file. SaveSettings uses it when given an empty file name, and import, reset
    /// and startup loading all read or write it.
    /// </summary>
    private static string SettingsPath()
    {
        return AppBootstrap.GetAppDataFolder() + StringPool.GetString(313758347);
    }

    /// <summary>
    /// Uses the configured SettingsBackFolder when it is set, otherwise a default subfolder of the
    /// app data folder. The folder is created if missing. The chosen path is then written back into
    /// the settings object, so it is kept on the next save.
    /// </summary>
    private static string SettingsBackupPath(FSettings settings)
    {
        string text = AppBootstrap.GetAppDataFolder() + StringPool.GetString(313758582) + FileSystemUtils.GetDirectorySeparator();
        if (!string.IsNullOrEmpty(settings.SettingsBackFolder))
        {
            text = settings.SettingsBackFolder;
        }
        if (!Directory.Exists(text))
        {
            Directory.CreateDirectory(text);
        }
        settings.SettingsBackFolder = text;
        return text;
    }

    public static FSettings LoadSettings(string filePath)
    {
        string text = string.Empty;
        // In locked mode the file is first read as text and used unchanged if it contains either
        // of two pooled strings. A plain file therefore still loads; anything else is decrypted,
        // stripped of its UTF-8 preamble and decoded.
        if (UiTheme.GetIsLocked())
        {
            string text2 = File.ReadAllText(filePath);
            if (text2.Contains(StringPool.GetString(313758561)) || text2.Contains(StringPool.GetString(313758536)))
            {
                text = text2;
            }
            else
            {
                byte[] bytes = CryptoHelper.DecryptBytes(File.ReadAllBytes(filePath), UiTheme.GetWhiteLabel());
                bytes = TextUtilities.StripUtf8Preamble(bytes);
                text = Encoding.UTF8.GetString(bytes);
            }
        }
        else
        {
            text = File.ReadAllText(filePath);
        }
        // Two textual replacements on the raw XML, done before the serializer sees it.
        text = text.Replace(StringPool.GetString(313758520), StringPool.GetString(313758496));
        text = text.Replace(StringPool.GetString(313758481), StringPool.GetString(313758711));
        // FSettings' nested types are passed as extra types so the serializer can handle them
        // inside the document.
        XmlSerializer xmlSerializer = new XmlSerializer(typeof(FSettings), typeof(FSettings).GetNestedTypes());
        FSettings fSettings;
        using (StringReader textReader = new StringReader(text))
        {
            fSettings = (FSettings)xmlSerializer.Deserialize(textReader);
        }
        // For each machine, a pooled token in the multi-line fields is turned back into
        // Environment.NewLine. The first five fields are replaced directly. The rest go through
        // ToStringOrEmpty first, so a missing value becomes empty.
        foreach (Machine item in fSettings.Machines2)
        {
            item.GCodeStart = item.GCodeStart.Replace(StringPool.GetString(313758690), Environment.NewLine);
            item.GCodeLayer = item.GCodeLayer.Replace(StringPool.GetString(313758690), Environment.NewLine);
            item.GCodeEnd = item.GCodeEnd.Replace(StringPool.GetString(313758690), Environment.NewLine);
            item.SlaCoordinateCorrectionX = item.SlaCoordinateCorrectionX.Replace(StringPool.GetString(313758690), Environment.NewLine);
            item.SlaCoordinateCorrectionY = item.SlaCoordinateCorrectionY.Replace(StringPool.GetString(313758690), Environment.NewLine);
            item.IntegrationGuide = CoreExtensions.ToStringOrEmpty(item.IntegrationGuide).Replace(StringPool.GetString(313758690), Environment.NewLine);
            item.UserRemarks = CoreExtensions.ToStringOrEmpty(item.UserRemarks).Replace(StringPool.GetString(313758690), Environment.NewLine);
            item.VersionHistory = CoreExtensions.ToStringOrEmpty(item.VersionHistory).Replace(StringPool.GetString(313758690), Environment.NewLine);
            item.Display3DOverlayText = CoreExtensions.ToStringOrEmpty(item.Display3DOverlayText).Replace(StringPool.GetString(313758690), Environment.NewLine);
            item.SelectedPartsTemplate = CoreExtensions.ToStringOrEmpty(item.SelectedPartsTemplate).Replace(StringPool.GetString(313758690), Environment.NewLine);
            foreach (PrintProfile printprofile in item.printprofiles)
            {
                printprofile.NormalizeSettings();
                // Layer thickness data is only rewritten when present, after the profile has been
                // normalized.
                if (!string.IsNullOrEmpty(printprofile.LayerThicknessData))
                {
                    printprofile.LayerThicknessData = printprofile.LayerThicknessData.Replace(StringPool.GetString(313758690), Environment.NewLine);
                }
            }
            foreach (MachineExportFile exportfile in item.exportfiles)
            {
                exportfile.NormalizeLineEndings();
            }
            // The machine's profiles are saved only after its text fields and profiles have been
            // restored.
            MachineHelpers.SaveMachinePrintProfiles(item);
        }
        // Called after deserializing, just as SaveSettings calls DestroyData before serializing.
        fSettings.RestoreData();
        // For these three white labels the four SVG export options are forced off on every load,
        // whatever the file holds.
        if (UiTheme.GetWhiteLabel() == MiteZa.WhiteLabel.CalveDor || UiTheme.GetWhiteLabel() == MiteZa.WhiteLabel.AlbeRio || UiTheme.GetWhiteLabel() == MiteZa.WhiteLabel.CylaTec)
        {
            fSettings.ExportSvgSettings.JoinAllSVGLayersInOneFile = false;
            fSettings.ExportSvgSettings.LayerAsSvgPolygons = false;
            fSettings.ExportSvgSettings.SizeInMm = false;
            fSettings.ExportSvgSettings.ZipSliceExport = false;
        }
        // Drops toolbar and workflow entries whose commands no longer exist.
        CleanSettingsDataAfterLoad(fSettings);
        return fSettings;
    }

    public static FSettings ImportSettings(byte[] b)
    {
        // The bytes replace the live settings file before they are parsed. If LoadSettings throws,
        // the exception reaches the caller with the old file already overwritten.
        File.WriteAllBytes(SettingsPath(), b);
        FSettings fSettings = LoadSettings(SettingsPath());
        // Toolbars are rebuilt when missing or empty. Folder paths and recent files are then
        // cleared on the imported settings.
        if (fSettings.ToolBars == null || fSettings.ToolBars.Count == 0)
        {
            ToolbarCommands.InitializeToolBars(fSettings);
        }
        ResetFolders(fSettings);
        return fSettings;
    }

    private static void CleanSettingsDataAfterLoad(FSettings fs)
    {
        // Known command titles, against which stored command ids are matched by exact string.
        List<DocumentBase> source = ToolbarCommands.GetAllCommands();
        Func<DocumentBase, string> selector = (DocumentBase i) => i.Title();
        List<string> definedCommands = source.Select(selector).ToList();
        // Toolbars and their command ids are walked backwards so RemoveAt never shifts an entry
        // not yet visited. The shortcut at the same index is removed when present, keeping the two
        // lists aligned. For example, ids [A, X, B] with shortcuts [a, x, b] and X unknown become
        // [A, B] and [a, b].
        for (int num = fs.ToolBars.Count - 1; num >= 0; num--)
        {
            FToolbar fToolbar = fs.ToolBars[num];
            for (int num2 = fToolbar.CommandsIds.Count - 1; num2 >= 0; num2--)
            {
                if (!definedCommands.Contains(fToolbar.CommandsIds[num2]))
                {
                    fToolbar.CommandsIds.RemoveAt(num2);
                    if (ListExtensions.HasIndex(fToolbar.FShortCuts, num2))
                    {
                        fToolbar.FShortCuts.RemoveAt(num2);
                    }
                }
            }
            // A toolbar left with no commands is removed entirely.
            if (fToolbar.CommandsIds.Count == 0)
            {
                fs.ToolBars.RemoveAt(num);
            }
        }
        // Workflow steps are pruned the same way, but a step left empty is kept.
        foreach (FWorkFlow workFlow in fs.WorkFlows)
        {
            foreach (FWorkFlowStep step in workFlow.Steps)
            {
                for (int num3 = step.CommandsIds.Count - 1; num3 >= 0; num3--)
                {
                    if (!definedCommands.Contains(step.CommandsIds[num3]))
                    {
                        step.CommandsIds.RemoveAt(num3);
                    }
                }
            }
        }
    }

    public static void ResetFolders(FSettings fs)
    {
        // An empty SettingsBackFolder makes SettingsBackupPath fall back to its default folder
        // next time.
        fs.SettingsBackFolder = string.Empty;
        fs.DefaultSliceFolder = string.Empty;
        fs.AutoSaveFolder = string.Empty;
        fs.RecentFiles = new List<string>();
        fs.LastUsedSliceFolder = string.Empty;
    }

    public static void ResetSettings(bool keepMachines)
    {
        // The current machine list is captured before the file is deleted, so it can be re-added
        // when keepMachines is set.
        List<Machine> list = new List<Machine>();
        if (PrintSession.GetAppSettings() != null && PrintSession.GetAppSettings().Machines2 != null)
        {
            list = PrintSession.GetAppSettings().Machines2;
        }
        string path = SettingsPath();
        if (File.Exists(path))
        {
            File.Delete(path);
        }
        FSettings fSettings = new FSettings();
        fSettings.InitializeSettingsPerMachine();
        ToolbarCommands.InitializeToolBars(fSettings);
        // Fresh defaults are saved and made active before the language dialog runs.
        SaveSettings(fSettings, string.Empty);
        PrintSession.SetAppSettings(fSettings);
        new LanguageDialog(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313755289), true)).Update();
        // The defaults are reloaded from disk, so the active object has gone through LoadSettings'
        // processing rather than being the freshly built instance.
        PrintSession.SetAppSettings(LoadSettings(SettingsPath()));
        if (keepMachines)
        {
            foreach (Machine item in list)
            {
                // Old machines are appended to whatever machines the defaults contain, then saved.
                PrintSession.GetAppSettings().Machines2.Add(item);
            }
            SaveSettings(PrintSession.GetAppSettings(), string.Empty);
        }
    }

    public static bool LoadOrCreateSettings()
    {
        FSettings fSettings = null;
        // A default file is written first when none exists, so the load below always has a file to
        // read.
        if (!File.Exists(SettingsPath()))
        {
            FSettings fSettings2 = new FSettings();
            fSettings2.InitializeSettingsPerMachine();
            ToolbarCommands.InitializeToolBars(fSettings2);
            SaveSettings(fSettings2, string.Empty);
        }
        try
        {
            FSettings fSettings3 = LoadSettings(SettingsPath());
            // Backups are rotated only when enabled. Any exception from rotation is swallowed, so
            // a backup problem never turns a good load into a failure.
            if (fSettings3.SettingsFileBackups)
            {
                fSettings = fSettings3;
                try
                {
                    RotateBackups(fSettings);
                }
                catch (Exception)
                {
                }
            }
            PrintSession.SetAppSettings(fSettings3);
            return true;
        }
        catch (Exception ex2)
        {
            // The unreadable file is copied under a timestamped name in the app data folder and
            // then deleted. Errors from the copy or delete are ignored, and the path still goes
            // into LastError.
            string text = AppBootstrap.GetAppDataFolder() + StringPool.GetString(313758682) + DateTime.Now.ToString(StringPool.GetString(313758654)) + StringPool.GetString(313758631);
            string text2 = SettingsPath();
            try
            {
                File.Copy(text2, text, overwrite: true);
                File.Delete(text2);
            }
            catch (Exception)
            {
            }
            // Defaults are built, saved and made active, so the session has settings even when
            // false is returned.
            FSettings fSettings4 = new FSettings();
            fSettings4.InitializeSettingsPerMachine();
            ToolbarCommands.InitializeToolBars(fSettings4);
            SaveSettings(fSettings4, string.Empty);
            PrintSession.SetAppSettings(fSettings4);
            LastError = ResourceStrings.GetString019() + Environment.NewLine + Environment.NewLine + ex2.Message + Environment.NewLine + Environment.NewLine + text;
            return false;
        }
    }

    public static void RotateBackups(FSettings settings)
    {
        if (!settings.SettingsFileBackups)
        {
            return;
        }
        // The flag becomes true when any backup already exists for the current period; in that
        // case no new copy is made.
        DateTime dateTime = default(DateTime);
        bool flag = default(bool);
        string fileName = SettingsPath();
        string text3;
        string text2 = text3 = SettingsBackupPath(settings);
        string text4 = text3;
        DateTime now = DateTime.Now;
        // The new backup name is a prefix, the current time in a pooled format, and a suffix. The
        // scan below strips the same prefix and suffix and parses the remainder with that format.
        string text5 = text4 + StringPool.GetString(313758618) + now.ToString(StringPool.GetString(313758602)) + StringPool.GetString(313758631);
        string[] files = Directory.GetFiles(text2);
        foreach (string fileName2 in files)
        {
            string text6 = Path.GetFileName(fileName2).Replace(StringPool.GetString(313758631), string.Empty).Replace(StringPool.GetString(313758618), string.Empty);
            // Files whose names don't parse are skipped here, but they still count in the pruning
            // below.
            if (DateTime.TryParseExact(text6, StringPool.GetString(313758602), CultureInfo.InvariantCulture, DateTimeStyles.None, out var result))
            {
                if (settings.SettingsBackupPeriod == FPeriod.Daily)
                {
                    dateTime = result.Date;
                    if (dateTime.Equals(DateTime.Now.Date))
                    {
                        flag = true;
                    }
                }
                else if (settings.SettingsBackupPeriod == FPeriod.Weekly)
                {
                    // Weeks use the first-four-day rule starting on Monday, and the year must also
                    // match. A late-December backup that falls in week 1 therefore does not match
                    // an early-January day of the next year.
                    if (result.Year == DateTime.Now.Year && CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(result, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday) == CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(DateTime.Now, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday))
                    {
                        flag = true;
                    }
                }
                else if (settings.SettingsBackupPeriod == FPeriod.Monthly && result.Year == DateTime.Now.Year && result.Month == DateTime.Now.Month)
                {
                    flag = true;
                }
            }
        }
        // The existence check matters because File.Copy without overwrite throws when a backup
        // with the same timestamped name is already there.
        if (!flag && !File.Exists(text5))
        {
            File.Copy(fileName, text5);
        }
        DirectoryInfo directoryInfo = new DirectoryInfo(text2);
        // All files in the folder are sorted oldest first by creation time, including the copy
        // just made. The oldest are deleted until only the maximum remain. For example, 12 files
        // with a maximum of 10 delete the first two. A maximum of 0 deletes every file.
        FileInfo[] array = directoryInfo.GetFiles().OrderBy((FileInfo f) => f.CreationTime).ToArray();
        if (array.Length > settings.SettingsBackupMaxFilesToKeep)
        {
            for (int j = 0; j < array.Length - settings.SettingsBackupMaxFilesToKeep; j++)
            {
                File.Delete(array[j].FullName);
            }
        }
    }

    public static string SaveSettings(FSettings settings, string file)
    {
        // DestroyData runs on the caller's object itself before serializing, and the version is
        // stamped on it too.
        settings.DestroyData();
        settings.Version = PrintSession.AppVersion;
        if (file == string.Empty)
        {
            file = SettingsPath();
        }
        XmlSerializer xmlSerializer = new XmlSerializer(typeof(FSettings), typeof(FSettings).GetNestedTypes());
        // In locked mode the XML is built in memory, stripped of its UTF-8 preamble, encrypted and
        // written as raw bytes.
        if (UiTheme.GetIsLocked())
        {
            using MemoryStream memoryStream = new MemoryStream();
            xmlSerializer.Serialize(memoryStream, settings);
            byte[] buffer = CryptoHelper.EncryptBytes(TextUtilities.StripUtf8Preamble(memoryStream.ToArray()), UiTheme.GetWhiteLabel());
            File.WriteAllBytes(file, buffer);
            return file;
        }
        System.Xml.XmlWriterSettings settings2 = TextUtilities.CreateWriterSettings();
        // NewLineHandling.None writes line breaks inside values as they are, without normalizing
        // them.
        settings2.NewLineHandling = System.Xml.NewLineHandling.None;
        using System.Xml.XmlWriter xmlWriter = System.Xml.XmlWriter.Create(file, settings2);
        xmlSerializer.Serialize(xmlWriter, settings);
        return file;
    }

    /// <summary>
    /// While a download is running, the call returns silently and neither callback is invoked.
    /// </summary>
    public void DownloadMachineList(int machineId, ProgressCallback myProgressHandler, CompletionCallback myFunction, bool around_my_age)
    {
        if (!IsBusy)
        {
            IsBusy = true;
            FSettingsLoadedFunction = myFunction;
            ProgressFunction = myProgressHandler;
            using WebClient client = new WebClient();
            client.DownloadProgressChanged += client_DownloadProgressChanged;
            client.DownloadDataCompleted += client_GetMachineListAsync_Completed;
            client.Encoding = Encoding.UTF8;
            try
            {
                // The URL carries the pooled path with the flag's text appended, plus the machine
                // id.
                string address = PrintSession.BuildRequestUrl(StringPool.GetString(313764987) + around_my_age.ToString(), machineId);
                client.DownloadDataAsync(new Uri(address));
            }
            catch (Exception ex)
            {
                IsBusy = false;
                FSettingsLoadedFunction?.Invoke(true, null, ResourceStrings.ResourceString220() + StringPool.GetString(313761014) + Environment.NewLine + ex.Message);
            }
        }
    }

    private void client_GetMachineListAsync_Completed(object sender, DownloadDataCompletedEventArgs e)
    {
        // The flag is cleared before any callback, so a callback may start another download.
        IsBusy = false;
        if (e.Error != null)
        {
            // Transfer failures use ResourceString220. Failures while decoding or parsing a
            // received result use ResourceString219.
            FSettingsLoadedFunction?.Invoke(true, null, ResourceStrings.ResourceString220() + StringPool.GetString(313761014) + Environment.NewLine + e.Error.Message);
            return;
        }
        try
        {
            List<FMachineListDto> list = JsonSerializer.Deserialize<List<FMachineListDto>>(CryptoHelper.DecryptToString(e.Result, UiTheme.GetWhiteLabel()), JsonFile.CreateJsonOptions(false));
            if (list == null)
            {
                FSettingsLoadedFunction?.Invoke(true, null, ResourceStrings.ResourceString220() + StringPool.GetString(313761014) + Environment.NewLine + StringPool.GetString(313764950));
                return;
            }
            foreach (FMachineListDto item in list)
            {
                // Drops the milliseconds from each timestamp. For example, a time ending in 05.678
                // seconds becomes 05.000, and finer ticks are left as they are.
                item.LastUpdate = item.LastUpdate.AddMilliseconds(0 - item.LastUpdate.Millisecond);
                item.LoadImage();
            }
            FSettingsLoadedFunction?.Invoke(false, list, null);
        }
        catch (Exception ex)
        {
            FSettingsLoadedFunction?.Invoke(true, null, ResourceStrings.ResourceString219() + StringPool.GetString(313761014) + Environment.NewLine + ex.Message);
        }
    }

    private void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
    {
        // Percent is received over total times 100, clamped to 0–100. For example, 512 of 2048
        // bytes gives 25. When the total is unknown, WebClient reports -1, the ratio turns
        // negative and clamps to 0.
        int num = MathUtil.Clamp((int)(e.BytesReceived / (double)e.TotalBytesToReceive * 100.0), 0, 100);
        string arg = $"{ResourceStrings.ResourceString160()}{StringPool.GetString(313760777)}{e.BytesReceived}{StringPool.GetString(313761022)}{e.TotalBytesToReceive}";
        ProgressFunction?.Invoke(arg, num, 100, string.Empty);
    }

    public void DownloadMachine(int machineId, Guid guid, bool refrence, ProgressCallback myProgressHandler, CompletionCallback myFunction)
    {
        if (!IsBusy)
        {
            IsBusy = true;
            FSettingsLoadedFunction = myFunction;
            ProgressFunction = myProgressHandler;
            using WebClient client = new WebClient();
            client.DownloadProgressChanged += client_DownloadProgressChanged;
            client.DownloadDataCompleted += client_GetMachineUpdateAsync_Completed;
            client.Encoding = Encoding.UTF8;
            try
            {
                // The URL carries the machine GUID and the reference flag, plus the machine id.
                string address = PrintSession.BuildRequestUrl(StringPool.GetString(313764933) + guid.ToString() + StringPool.GetString(313764892) + refrence.ToString(), machineId);
                client.DownloadDataAsync(new Uri(address));
            }
            catch (Exception ex)
            {
                IsBusy = false;
                // This error message also has a pooled substring removed from the exception text.
                FSettingsLoadedFunction?.Invoke(true, null, ResourceStrings.ResourceString220() + StringPool.GetString(313761014) + Environment.NewLine + ex.Message.Replace(StringPool.GetString(313761006), string.Empty));
            }
        }
    }

    private void client_GetMachineUpdateAsync_Completed(object sender, DownloadDataCompletedEventArgs e)
    {
        IsBusy = false;
        if (e.Error != null)
        {
            FSettingsLoadedFunction?.Invoke(true, null, ResourceStrings.ResourceString220() + Environment.NewLine + e.Error.Message);
            return;
        }
        Machine machine = null;
        try
        {
            Machine machine2 = JsonSerializer.Deserialize<Machine>(CryptoHelper.DecryptToString(e.Result, UiTheme.GetWhiteLabel()), JsonFile.CreateJsonOptions(false));
            machine = machine2;
            if (machine == null)
            {
                FSettingsLoadedFunction?.Invoke(true, null, ResourceStrings.ResourceString220() + StringPool.GetString(313761014) + Environment.NewLine + StringPool.GetString(313764950));
                return;
            }
            // PrepareForSave runs only on a successfully parsed, non-null machine.
            MachineHelpers.PrepareForSave(machine);
        }
        catch (Exception ex)
        {
            FSettingsLoadedFunction?.Invoke(true, null, ResourceStrings.ResourceString219() + StringPool.GetString(313761014) + Environment.NewLine + ex.Message);
            return;
        }
        // Validation happens outside the try. A non-empty result is reported as a failure, and the
        // machine is passed on only when validation returns empty.
        string text = MachineHelpers.ValidateMachine(machine);
        if (!string.IsNullOrEmpty(text))
        {
            FSettingsLoadedFunction?.Invoke(true, null, ResourceStrings.ResourceString219() + Environment.NewLine + text);
        }
        else
        {
            FSettingsLoadedFunction?.Invoke(false, machine, null);
        }
    }

    public void DownloadSupportList(ProgressCallback myProgressHandler, CompletionCallback myFunction, int machineId)
    {
        if (!IsBusy)
        {
            IsBusy = true;
            FSettingsLoadedFunction = myFunction;
            ProgressFunction = myProgressHandler;
            using WebClient client = new WebClient();
            client.Encoding = Encoding.UTF8;
            client.DownloadProgressChanged += client_DownloadProgressChanged;
            client.DownloadDataCompleted += client_GetMachineSetupFilesAsync_Completed;
            try
            {
                Uri address = new Uri(PrintSession.BuildRequestUrl(StringPool.GetString(313764873), machineId));
                client.DownloadDataAsync(address);
            }
            catch (Exception ex)
            {
                IsBusy = false;
                FSettingsLoadedFunction?.Invoke(true, null, ResourceStrings.ResourceString220() + StringPool.GetString(313761014) + Environment.NewLine + ex.Message);
            }
        }
    }

    /// <summary>
    /// A synchronous fetch that leaves IsBusy and the stored callbacks alone, so it can run
    /// alongside an asynchronous download. Any exception yields an empty list, which looks the same
    /// as a server that returned no files.
    /// </summary>
    public List<EmbeddedFile> FetchSupportList(int machineId)
    {
        using WebClient webClient = new WebClient();
        webClient.Encoding = Encoding.UTF8;
        try
        {
            Uri address = new Uri(PrintSession.BuildRequestUrl(StringPool.GetString(313764873), machineId));
            return JsonSerializer.Deserialize<List<EmbeddedFile>>(CryptoHelper.DecryptToString(webClient.DownloadData(address), UiTheme.GetWhiteLabel()), JsonFile.CreateJsonOptions(false));
        }
        catch (Exception)
        {
            return new List<EmbeddedFile>();
        }
    }

    private void client_GetMachineSetupFilesAsync_Completed(object sender, DownloadDataCompletedEventArgs e)
    {
        IsBusy = false;
        if (e.Error != null)
        {
            FSettingsLoadedFunction?.Invoke(true, null, ResourceStrings.ResourceString220() + StringPool.GetString(313761014) + Environment.NewLine + e.Error.Message);
            return;
        }
        try
        {
            // Unlike the machine handlers, a list that deserializes to null is passed on with the
            // success flag.
            List<EmbeddedFile> myResult = JsonSerializer.Deserialize<List<EmbeddedFile>>(CryptoHelper.DecryptToString(e.Result, UiTheme.GetWhiteLabel()), JsonFile.CreateJsonOptions(false));
            FSettingsLoadedFunction?.Invoke(false, myResult, null);
        }
        catch (Exception ex)
        {
            FSettingsLoadedFunction?.Invoke(true, null, ResourceStrings.ResourceString219() + StringPool.GetString(313761014) + Environment.NewLine + ex.Message);
        }
    }
}
