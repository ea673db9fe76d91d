/*
 * Moves files into and out of the scene through one shared slot, the active overlay in
 * PrintSession. ImportFile and ExportFile check a path and pick an importer or exporter by
 * lowercased extension, some only after a settings dialog. ImportFile then starts its importer or,
 * while another overlay is set, queues it. ExportFile refuses to run while an overlay is set.
 * Workers report back through ReportLocation or ReportProgress and ReportResult or ReportStatus,
 * which move the work onto the main thread, clear the overlay and start the next queued import.
 * Static fields carry the current path, startup files, per-path callbacks and post-export requests
 * between these calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

internal static class FileImportExport
{
    /// <summary>
    /// Null until first set. NewProject stores an empty string rather than null, and
    /// GetCurrentFileName treats null and empty alike.
    /// </summary>
    private static string currentFilePath;

    /// <summary>
    /// Holds command-line arguments that name existing files; ProcessStartupFiles imports each in
    /// order and does not clear the list.
    /// </summary>
    public static List<string> PendingFiles = new List<string>();

    /// <summary>
    /// Read and cleared by ReportStatus: when the next export ends, ResetScene runs only if that
    /// export succeeded.
    /// </summary>
    public static bool ResetAfterExport = false;

    /// <summary>
    /// Read and cleared by ReportStatus: when the next export ends, the open dialog is shown only
    /// if that export succeeded.
    /// </summary>
    public static bool RefreshRequested = false;

    /// <summary>
    /// Keyed by source path. ImportFile keeps the first callback given for a path and ignores later
    /// ones. ReportResult calls the callback after that path imports cleanly, and entries live
    /// until a batch ends, when all are cleared together.
    /// </summary>
    public static Dictionary<string, Action<ImporterBase>> CompletionCallbacks = new Dictionary<string, Action<ImporterBase>>();

    /// <summary>
    /// Holds importers created while an overlay was active. ReportResult and ReportStatus each
    /// dequeue one when their overlay finishes and start it with activate set to false.
    /// </summary>
    public static Queue<ImporterBase> ImportQueue = new Queue<ImporterBase>();

    /// <summary>
    /// Gathers successful importers flagged skipExisting across a batch; ReportResult passes them
    /// to a single ImportPage when the batch ends and then empties the list.
    /// </summary>
    public static List<ImporterBase> CombinedImports = new List<ImporterBase>();

    public static string GetCurrentFilePath()
    {
        return currentFilePath;
    }

    public static void SetCurrentFilePath(string path)
    {
        currentFilePath = path;
    }

    /// <summary>
    /// Returns an empty string for a null or empty path instead of passing it to Path.GetFileName.
    /// </summary>
    public static string GetCurrentFileName()
    {
        if (string.IsNullOrEmpty(GetCurrentFilePath()))
        {
            return string.Empty;
        }
        return Path.GetFileName(GetCurrentFilePath());
    }

    /// <summary>
    /// Has two modes. When ModelCacheLoader accepts the arguments, args[1] becomes the data root,
    /// args[3] the output directory, exactly five arguments mark it ready, and Save and SaveAs are
    /// disabled. Otherwise every argument naming an existing file is kept for ProcessStartupFiles,
    /// and the rest are dropped without a message.
    /// </summary>
    public static void HandleCommandLine(string[] args)
    {
        if (args.Length == 0)
        {
            return;
        }
        if (ModelCacheLoader.ValidateArguments(args))
        {
            // Indexing args[1] and args[3] needs at least four arguments, so the accepted argument
            // list must be that long.
            ModelCacheLoader.SetDataRoot(args[1]);
            ModelCacheLoader.SetOutputDirectory(args[3]);
            ModelCacheLoader.SetIsReady(args.Length == 5);
            ToolbarCommands.Save.SetEnabled(false);
            ToolbarCommands.SaveAs.SetEnabled(false);
            return;
        }
        foreach (string text in args)
        {
            if (new FileInfo(text).Exists)
            {
                PendingFiles.Add(text);
            }
        }
    }

    /// <summary>
    /// Makes path the current file and refreshes the window title; the title step is skipped when
    /// no main form exists yet.
    /// </summary>
    public static void OpenFile(string path)
    {
        SetCurrentFilePath(path);
        AppBootstrap.GetMainForm()?.UpdateWindowTitle();
    }

    public static void NewProject()
    {
        SetCurrentFilePath(string.Empty);
        AppBootstrap.GetMainForm()?.UpdateWindowTitle();
    }

    /// <summary>
    /// Returns the scene to an empty new project. Children are cleared and markers disposed while
    /// they are still in the lists, then a fresh UndoHistory replaces the old one before the
    /// collections are emptied.
    /// </summary>
    public static void ResetScene()
    {
        foreach (MiteZa.objects.StlModel item in PrintSession.Models)
        {
            item.ClearChildren();
        }
        foreach (PrintJob item2 in PrintSession.Markers)
        {
            item2.Dispose();
        }
        PrintSession.ActiveDocument = new UndoHistory();
        PrintSession.Models.Clear();
        PrintSession.Markers.Clear();
        PrintSession.LinkedCopies.Clear();
        AppBootstrap.GetMainForm()?.CloseActiveTool();
        NewProject();
        // The stacks and the change count are set up on the history created above, not on the
        // discarded one, and only after the file path has been reset.
        PrintSession.ActiveDocument.InitializeStacks();
        PrintSession.ActiveDocument.ResetChangeCount();
        PrintSession.UpdateModelCounts();
        PrintSession.RefreshSliceState();
        MessageBus.GetInstance().Publish(new ToggleOptions(true, true, false, true, false, true));
    }

    /// <summary>
    /// Checks the path in order: it must exist, have a known extension, be non-empty and, if large,
    /// be confirmed. It then builds the importer for its extension and starts or queues it. Each
    /// rejection shows its own error, while a declined confirmation or settings dialog returns
    /// without a message.
    /// </summary>
    public static void ImportFile(string path, bool replaceExisting, bool activate, bool keepCurrentFile, bool skipExisting, Action<ImporterBase> onCompleted)
    {
        AppBootstrap.GetAppSession().Refresh();
        PrintSession.CheckLicenseExpiry();
        // The callback is stored before any check, so a path rejected below keeps its entry until
        // ReportResult next clears the dictionary.
        if (onCompleted != null)
        {
            if (!CompletionCallbacks.ContainsKey(path)) CompletionCallbacks.Add(path, onCompleted);
        }
        if (!File.Exists(path))
        {
            AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString323() + Environment.NewLine + path);
            return;
        }
        // Selection is cleared only when nothing is running; a file that will be queued leaves the
        // current selection alone.
        if (PrintSession.GetActiveOverlay() == null)
        {
            ToolbarCommands.DeselectAll.RaiseChanged();
        }
        FileInfo fileInfo = new FileInfo(path);
        // Lowercasing makes matching case-insensitive. The same pooled string is removed here and
        // from the vendor name below, so both are compared in the same form.
        string text = fileInfo.Extension.ToLower().Replace(StringPool.GetString(313757245), string.Empty);
        List<TypeKey> list = AppBootstrap.GetLanguageItemsFallback();
        // The normalized names of the language items decide which extensions pass. An extension
        // that passes but matches no branch below leaves importer null and ends at the null check
        // without a message.
        if (!list.Select((TypeKey x) => x.GetNormalizedName()).Contains(text))
        {
            AppBootstrap.GetLogger().ShowError(ResourceStrings.GetString096() + StringPool.GetString(313761014) + Environment.NewLine + text);
            return;
        }
        if (fileInfo.Length == 0)
        {
            AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString320() + StringPool.GetString(313760777) + fileInfo.Name);
            return;
        }
        // The threshold is 500000000 bytes. The size shown is in whole units of 1000000 bytes,
        // truncated: a 1234567890-byte file divides to 1234.57 and shows 1234.
        if (fileInfo.Length > 500000000L && PrintSession.GetAppSettings().WarnForLargeFile)
        {
            long num = (long)(fileInfo.Length / 1000000f);
            if (!AppBootstrap.GetLogger().ConfirmWithLevel(string.Format(ResourceStrings.LocalizedString297(), fileInfo.Name, num.ToString()), ResourceStrings.GetString179(), AlertLevel.Warning))
            {
                return;
            }
        }
        ImporterBase importer = null;
        // The project extension comes from the vendor name rather than the string pool. Loading it
        // makes it the current file first, unless keepCurrentFile keeps the current one.
        if (text.Equals(UiTheme.GetVendorName().Replace(StringPool.GetString(313757245), string.Empty)))
        {
            if (!keepCurrentFile)
            {
                OpenFile(path);
            }
            importer = new ProjectFileLoader(ReportResult, ReportLocation, path);
        }
        else if (text.Equals(StringPool.GetString(313755577)))
        {
            importer = new StlImporter(ReportResult, ReportLocation, path);
        }
        else if (text.Equals(StringPool.GetString(313753673)))
        {
            importer = new StlcImporter(ReportResult, ReportLocation, path);
        }
        else if (text.Equals(StringPool.GetString(313756955)))
        {
            importer = new ObjImporter(ReportResult, ReportLocation, path);
        }
        else if (text.Equals(StringPool.GetString(313755537)))
        {
            importer = new AmfImporter(ReportResult, ReportLocation, path, true);
        }
        else if (text.Equals(StringPool.GetString(313753981)))
        {
            importer = new GCodeImporter(ReportResult, ReportLocation, path);
        }
        else if (text.Equals(StringPool.GetString(313753938)))
        {
            importer = new ExocadImportCommand(ReportResult, ReportLocation, path);
        }
        else if (text.Equals(StringPool.GetString(313755617)))
        {
            importer = new ThreeMfImporter(ReportResult, ReportLocation, path);
        }
        else if (text.Equals(StringPool.GetString(313753853)))
        {
            // For the formats with a dialog, Apply's result is cast to that format's settings
            // type. A declined dialog returns before anything is queued or added to recent files.
            if (SettingsDialog.ShowAndConfirm(ItemContainer.Import, SettingsFormat.Slc, PrintSession.GetAppSettings().ImportSlcSettings))
            {
                MiteZa.fsettings.FImportSlcSettings fImportSlcSettings = (MiteZa.fsettings.FImportSlcSettings)AppBootstrap.GetWorkspace().Apply();
                importer = new SliceFileImporter(ReportResult, ReportLocation, path, !fImportSlcSettings.ImportSLC, fImportSlcSettings.XYResolution, fImportSlcSettings.KeepSLCFile, fImportSlcSettings.ReduceMesh, (int)fImportSlcSettings.ReduceMeshPct, fImportSlcSettings.UseMultiThreading, fImportSlcSettings.SplitIntoSeperateParts);
            }
            else
            {
                return;
            }
        }
        else if (text.Equals(StringPool.GetString(313753762)))
        {
            if (SettingsDialog.ShowAndConfirm(ItemContainer.Import, SettingsFormat.Cli, PrintSession.GetAppSettings().ImportCliSettings))
            {
                MiteZa.fsettings.FImportCliSettings fImportCliSettings = (MiteZa.fsettings.FImportCliSettings)AppBootstrap.GetWorkspace().Apply();
                importer = new CliFileImporter(ReportResult, ReportLocation, path, !fImportCliSettings.ImportSLC, fImportCliSettings.XYResolution, fImportCliSettings.KeepSLCFile, fImportCliSettings.ReduceMesh, (int)fImportCliSettings.ReduceMeshPct, fImportCliSettings.UseMultiThreading);
            }
            else
            {
                return;
            }
        }
        else if (text.Equals(StringPool.GetString(313753822)))
        {
            if (SettingsDialog.ShowAndConfirm(ItemContainer.Import, SettingsFormat.Svg, PrintSession.GetAppSettings().ImportSvgSettings))
            {
                MiteZa.fsettings.FImportSvgSettings fImportSvgSettings = (MiteZa.fsettings.FImportSvgSettings)AppBootstrap.GetWorkspace().Apply();
                importer = new SvgImportJob(ReportResult, ReportLocation, path, !fImportSvgSettings.ImportSvg, fImportSvgSettings.XYResolution, fImportSvgSettings.KeepSvgFile, fImportSvgSettings.ReduceMesh, (int)fImportSvgSettings.ReduceMeshPct);
            }
            else
            {
                return;
            }
        }
        else if (text.Equals(StringPool.GetString(313753632)))
        {
            if (SettingsDialog.ShowAndConfirm(ItemContainer.Import, SettingsFormat.Ply, PrintSession.GetAppSettings().ImportPlySettings))
            {
                MiteZa.fsettings.FUnit importUnit = ((MiteZa.fsettings.FImportPlySettings)AppBootstrap.GetWorkspace().Apply()).ImportUnit;
                importer = new PlyImporter(ReportResult, ReportLocation, path, importUnit);
            }
            else
            {
                return;
            }
        }
        // When thin supports are flagged, an StlImporter carrying the support suffix and thickness
        // replaces whichever importer was chosen, for any extension that passed the checks. A
        // project file has already been made current by this point.
        if (ToolbarCommands.ImportMagicsThinSupports.IsImported)
        {
            importer = new StlImporter(ReportResult, ReportLocation, path, ToolbarCommands.ImportMagicsThinSupports.SupportSuffix, ToolbarCommands.ImportMagicsThinSupports.SupportThickness);
        }
        if (importer == null)
        {
            return;
        }
        // Both flags are set before the importer starts or is queued; ReportResult reads
        // skipExisting once the import completes.
        importer.replaceExisting = replaceExisting;
        importer.skipExisting = skipExisting;
        // Only files that got an importer reach the recent list; rejected or declined files are
        // not recorded.
        AddToRecentFiles(path);
        // Only one overlay runs at a time; while one is active, imports wait in the queue and
        // ReportResult or ReportStatus starts them in turn.
        if (PrintSession.GetActiveOverlay() != null)
        {
            ImportQueue.Enqueue(importer);
        }
        else
        {
            StartImport(importer, activate);
        }
    }

    /// <summary>
    /// Keeps at most 10 paths, newest first. An existing entry is removed and reinserted at the
    /// front, so a repeated path moves up instead of appearing twice. With 10 entries and a new
    /// path the list reaches 11, and RemoveRange(10, 1) drops the oldest.
    /// </summary>
    private static void AddToRecentFiles(string path)
    {
        if (PrintSession.GetAppSettings().RecentFiles == null)
        {
            PrintSession.GetAppSettings().RecentFiles = new List<string>();
        }
        PrintSession.GetAppSettings().RecentFiles.Remove(path);
        PrintSession.GetAppSettings().RecentFiles.Insert(0, path);
        int num = 10;
        if (PrintSession.GetAppSettings().RecentFiles.Count > num)
        {
            PrintSession.GetAppSettings().RecentFiles.RemoveRange(num, PrintSession.GetAppSettings().RecentFiles.Count - num);
        }
        ToolbarCommands.RecentFiles.RefreshRecentFiles();
    }

    /// <summary>
    /// Setting the overlay first makes later ImportFile calls queue and ExportFile refuse until a
    /// result callback clears it. ReportResult and ReportStatus start queued importers with
    /// activate set to false.
    /// </summary>
    public static void StartImport(ImporterBase importer, bool activate)
    {
        PrintSession.SetActiveOverlay(importer);
        AppBootstrap.GetMainForm()?.RequestViewMode();
        importer.SetActive(activate);
    }

    /// <summary>
    /// Called from the import worker; InvokeOnMain moves the status-bar update to the main thread,
    /// and the update is dropped when no main form exists.
    /// </summary>
    public static void ReportLocation(string text, int current, int total, string details)
    {
        SelectionHelper.InvokeOnMain(delegate
        {
            MainPresenter mainPresenter = AppBootstrap.GetMainForm();
            if (mainPresenter == null)
            {
                return;
            }
            mainPresenter.Canvas.SetStatusProgress(current, total, text);
        });
    }

    /// <summary>
    /// result must be the ImporterBase that finished: the cast throws for any other type, and null
    /// is treated as an error.
    /// </summary>
    public static void ReportResult(bool failed, object result, string message)
    {
        SelectionHelper.InvokeOnMain(delegate
        {
            ImporterBase importer = (ImporterBase)result;
            // A message, the failed flag or a missing importer each count as an error. Only a
            // clean result is finalized, collected for the combined page and passed to its path's
            // callback.
            if (!string.IsNullOrEmpty(message) || failed || importer == null)
            {
                AppBootstrap.GetLogger().ShowError(message);
            }
            else
            {
                importer.WriteLine(null);
                importer.FinalizeImport();
                if (importer.skipExisting)
                {
                    CombinedImports.Add(importer);
                }
                if (CompletionCallbacks.ContainsKey(importer.GetSourcePath()))
                {
                    CompletionCallbacks[importer.GetSourcePath()](importer);
                }
            }
            // Cleared whatever the outcome, so the next import or export can start. Only the
            // failed flag stops the queue: a message sent without failed shows its error, yet the
            // next queued importer still starts.
            PrintSession.SetActiveOverlay(null);
            // A failed import stops the queue: remaining queued importers are dropped unstarted, and
            // the callbacks are cleared.
            if (ImportQueue.Count() > 0 && !failed)
            {
                StartImport(ImportQueue.Dequeue(), false);
            }
            else
            {
                ImportQueue.Clear();
                CompletionCallbacks?.Clear();
                // Reached once the batch is over, by an empty queue or a failure, so the edit mode
                // and the cleanup happen once per batch.
                AppBootstrap.GetMainForm()?.RequestEditMode();
                // The combined page is built only when the last import succeeded and was flagged
                // skipExisting; either way the imports gathered for it are dropped.
                if (string.IsNullOrEmpty(message) && importer != null && importer.skipExisting)
                {
                    new ImportPage(CombinedImports, AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313769092), true)).Update();
                }
                CombinedImports.Clear();
            }
        });
    }

    /// <summary>
    /// Refuses while any overlay is active, so exports are never queued. Otherwise it picks an
    /// exporter by extension and hands it to RunExport. Exits for an empty object set or a declined
    /// warning clear StlLinkExport.IsExportPending, so ReportStatus will not later open the link
    /// for an export that never ran.
    /// </summary>
    public static void ExportFile(string path, bool skipDialog, bool selectedOnly)
    {
        AppBootstrap.GetAppSession().Refresh();
        PrintSession.CheckLicenseExpiry();
        if (PrintSession.GetActiveOverlay() != null)
        {
            AppBootstrap.GetLogger().ShowNotice(ResourceStrings.GetString173());
            return;
        }
        if (string.IsNullOrEmpty(path))
        {
            AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString324() + StringPool.GetString(313769321));
            return;
        }
        if (FileOperationBase.CountFilteredObjects(selectedOnly) == 0)
        {
            AppBootstrap.GetLogger().ShowNotice(ResourceStrings.ResourceText267());
            ToolbarCommands.StlLinkExport.IsExportPending = false;
            return;
        }
        // Path.GetExtension keeps the leading period. Unlike ImportFile, nothing is removed here,
        // and the vendor name below is compared as returned.
        string x = Path.GetExtension(path).ToLower();
        // For these five pooled extensions, special items in the export set need a confirmed
        // warning; declining ends the export.
        if (new string[5]
        {
            StringPool.GetString(313769306),
            StringPool.GetString(313769297),
            StringPool.GetString(313769284),
            StringPool.GetString(313769275),
            StringPool.GetString(313769262)
        }.Contains(x) && FileOperationBase.HasSpecialItems(selectedOnly) && !AppBootstrap.GetLogger().ConfirmWithLevel(ResourceStrings.LocalizedString120(), ResourceStrings.GetString179(), AlertLevel.Warning))
        {
            ToolbarCommands.StlLinkExport.IsExportPending = false;
            return;
        }
        FileOperationBase value = null;
        if (x.Equals(UiTheme.GetVendorName()))
        {
            // Saving as a project makes path the current file before the save starts.
            OpenFile(path);
            value = new ProjectFileSaver(ReportStatus, ReportProgress, path, selectedOnly);
        }
        else if (x.Equals(StringPool.GetString(313769306)))
        {
            // A newly constructed settings object is used when the dialog is skipped or declined,
            // so an STL export runs in either case.
            MiteZa.fsettings.FExportStlSettings fExportStlSettings = new MiteZa.fsettings.FExportStlSettings();
            if (!skipDialog && SettingsDialog.ShowAndConfirm(ItemContainer.Export, SettingsFormat.Stl, PrintSession.GetAppSettings().ExportStlSettings))
            {
                fExportStlSettings = (MiteZa.fsettings.FExportStlSettings)AppBootstrap.GetWorkspace().Apply();
            }
            value = new StlExporter(ReportStatus, ReportProgress, path, fExportStlSettings, selectedOnly, null, null);
        }
        else if (x.Equals(StringPool.GetString(313763995)))
        {
            value = new StlcExporter(ReportStatus, ReportProgress, path, selectedOnly);
        }
        else if (x.Equals(StringPool.GetString(313769297)))
        {
            value = new ObjExporter(ReportStatus, ReportProgress, path, selectedOnly);
        }
        else if (x.Equals(StringPool.GetString(313769284)))
        {
            // For the PLY, SLC and SVG branches a declined dialog leaves value null, so nothing
            // runs and ReportStatus is not called.
            if (SettingsDialog.ShowAndConfirm(ItemContainer.Export, SettingsFormat.Ply, PrintSession.GetAppSettings().ExportPlySettings))
            {
                value = new PlyExporter(ReportStatus, ReportProgress, path, (MiteZa.fsettings.FExportPlySettings)AppBootstrap.GetWorkspace().Apply(), selectedOnly);
            }
        }
        else if (x.Equals(StringPool.GetString(313769275)))
        {
            value = new AdditiveManufacturingExporter(ReportStatus, ReportProgress, path, selectedOnly);
        }
        else if (x.Equals(StringPool.GetString(313769262)))
        {
            value = new ThreeMfExporter(ReportStatus, ReportProgress, path, selectedOnly);
        }
        else if (x.Equals(StringPool.GetString(313769253)))
        {
            if (SettingsDialog.ShowAndConfirm(ItemContainer.Export, SettingsFormat.Slc, PrintSession.GetAppSettings().ExportSlcSettings))
            {
                value = new SlcExportJob(ReportStatus, ReportProgress, path, (MiteZa.fsettings.FExportSlcSettings)AppBootstrap.GetWorkspace().Apply(), selectedOnly);
            }
        }
        else if (x.Equals(StringPool.GetString(313769240)))
        {
            if (SettingsDialog.ShowAndConfirm(ItemContainer.Export, SettingsFormat.Svg, PrintSession.GetAppSettings().ExportSvgSettings))
            {
                value = new SvgExporter(ReportStatus, ReportProgress, path, (MiteZa.fsettings.FExportSvgSettings)AppBootstrap.GetWorkspace().Apply(), selectedOnly);
            }
        }
        else
        {
            // An unmatched extension shows an info message and returns before any overlay is set.
            AppBootstrap.GetLogger().ShowInfo(ResourceStrings.GetString096());
            return;
        }
        if (value != null)
        {
            RunExport(value);
        }
    }

    /// <summary>
    /// ExportFile passes ReportStatus to each exporter it builds, and ReportStatus is what clears
    /// the overlay set here. SetActive(false) starts the operation.
    /// </summary>
    public static void RunExport(FileOperationBase operation)
    {
        PrintSession.SetActiveOverlay(operation);
        AppBootstrap.GetMainForm().RequestViewMode();
        // Only IOException is caught; it ends the export through ReportStatus as failed, as a
        // failing job does, so the overlay is cleared.
        try
        {
            operation.SetActive(false);
        }
        catch (IOException ex)
        {
            AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString228() + StringPool.GetString(313760777) + ex.Message);
            ReportStatus(true, null);
        }
    }

    /// <summary>
    /// Export counterpart of ReportLocation: moves progress to the status bar on the main thread.
    /// </summary>
    public static void ReportProgress(string text, int current, int total, string details)
    {
        SelectionHelper.InvokeOnMain(delegate
        {
            MainPresenter mainPresenter = AppBootstrap.GetMainForm();
            mainPresenter.Canvas.SetStatusProgress(current, total, text);
        });
    }

    /// <summary>
    /// Ends the active export on the main thread. The message is written to the overlay before the
    /// overlay is cleared, then waiting imports and post-export requests follow.
    /// </summary>
    public static void ReportStatus(bool failed, string message)
    {
        SelectionHelper.InvokeOnMain(delegate
        {
            PrintSession.GetActiveOverlay()?.WriteLine(message);
            PrintSession.SetActiveOverlay(null);
            AppBootstrap.GetMainForm().RequestEditMode();
            // Imports that waited in the queue while the export ran start now, as after an import.
            if (ImportQueue.Count() > 0)
            {
                StartImport(ImportQueue.Dequeue(), false);
            }
            // Each flag is cleared before its action, so it runs once per export. A failed save (the
            // flag, or a message, as ReportResult reads them) keeps the scene: neither action runs.
            bool saved = !failed && string.IsNullOrEmpty(message);
            if (ResetAfterExport)
            {
                ResetAfterExport = false;
                if (saved) ResetScene();
            }
            if (RefreshRequested)
            {
                RefreshRequested = false;
                if (saved) ToolbarCommands.OpenFile.ShowOpenDialog(false, false, null);
            }
            // Unlike the two flags above, these two steps run whether or not the export failed,
            // and resetMachine is not cleared here.
            if (ToolbarCommands.Exit.resetMachine)
            {
                ToolbarCommands.Exit.RaiseChanged(EventArgs.Empty);
            }
            if (ToolbarCommands.StlLinkExport.IsExportPending)
            {
                ToolbarCommands.StlLinkExport.IsExportPending = false;
                ToolbarCommands.StlLinkExport.OpenInStlLink();
            }
        });
    }

    /// <summary>
    /// With exactly one startup file, that file becomes current first; with several, none does. The
    /// first import to pass its checks starts at once, and later ones queue behind its overlay. A
    /// data root from the command line starts ModelCacheLoader through StartImport directly,
    /// without ImportFile's queue check.
    /// </summary>
    public static void ProcessStartupFiles()
    {
        if (PendingFiles != null)
        {
            if (PendingFiles.Count == 1)
            {
                SetCurrentFilePath(PendingFiles[0]);
            }
            foreach (string item in PendingFiles)
            {
                ImportFile(item, false, false, false, false, null);
            }
        }
        if (!string.IsNullOrEmpty(ModelCacheLoader.GetDataRoot()))
        {
            StartImport(new ModelCacheLoader(ReportResult, ReportLocation), false);
        }
        // Auto-save starts only after every startup file has been started or queued.
        AutoSaveService.Start();
    }

    /// <summary>
    /// Has an empty body, so calling it has no effect.
    /// </summary>
    public static void EmptyHook()
    {
    }
}
