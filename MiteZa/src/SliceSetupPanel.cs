/*
 * Drives the slicing setup panel: choosing machine and print profile, naming the output, showing
 * warnings and status, and starting the slice job. The constructor builds widgets into three
 * titled groups, restores the session's machine and profile, wires events and registers
 * StartSlicing and CanLeave with the view. Each selection change is written to PrintSession first,
 * and then RefreshOverview rebuilds every display from the session. StartSlicing validates inputs,
 * installs a SliceJob2 as the active overlay and hides the inputs. ReportProgress and
 * OnSliceFinished run their work on the main thread and restore the panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.fsettings;

internal sealed class SliceSetupPanel : ControlPanelBase
{
    private Label2 headerLabel;
    private GridLayout machineGrid;
    private GridLayout profileGrid;
    private ISelectableList<Machine> machineList;
    private ISelectableList<PrintProfile> profileList;
    private IFileEntry machineEntry;
    private ImageView machineImage;
    private ImageView profileImage;
    private StatusLabel geometryLabel;
    private TextBox2 geometryWarningsBox;
    private StatusLabel qualityLabel;
    private TextBox2 qualityWarningsBox;
    private StatusLabel fillLabel;
    private TextBox2 fillBox;
    private Label2 outputTitle;
    private GridLayout outputGrid;
    private StatusLabel fileNameLabel;
    private TextBox2 fileNameBox;
    private StatusLabel extensionLabel;
    private TextBox2 folderBox;
    private IFileEntry folderEntry;
    private Label2 objectsTitle;
    private GridLayout objectsGrid;
    /// <summary>
    /// A four-column list, refilled from scratch by RefreshObjectList on every overview refresh.
    /// </summary>
    private IRenderJob<ImageEntry> objectList;
    private StatusLabel statusLabel;
    private TextBox2 progressText;
    private ProgressBar progressBar;
    /// <summary>
    /// Width of the first column in the machine, profile and output grids, passed as the third
    /// AddColumn argument.
    /// </summary>
    private static readonly int LabelWidth = 75;

    /// <summary>
    /// Shows the current machine and print profile with their pictures and warnings, the output
    /// name and folder (the default slice folder), the objects to slice and the status. Accepting
    /// runs StartSlicing; leaving asks CanLeave.
    /// </summary>
    public SliceSetupPanel(IPanelView view) : base(view, ResourceStrings.LocalizedString2182(), true, true, false)
    {
        // Every widget is created from the registered service factory before any grid refers to
        // it.
        IServiceFactory f = AppBootstrap.ViewRegistry;
        this.headerLabel = f.CreateGroupItem(string.Empty, null);
        this.machineGrid = f.CreateMultiGroupItem(null);
        this.profileGrid = f.CreateMultiGroupItem(null);
        this.machineList = f.CreateObjectItem<Machine>(string.Empty, string.Empty);
        this.profileList = f.CreateObjectItem<PrintProfile>(string.Empty, string.Empty);
        this.machineEntry = f.CreateFileEntry(null, string.Empty, ToolbarCommands.Configuration.CreateThumbnail(null), ToolbarCommands.Configuration.GetToolName());
        this.machineImage = f.CreateImageItem(100, 100, null, null, null);
        this.profileImage = f.CreateImageItem(100, 100, null, null, null);
        this.geometryLabel = f.CreateFolderItem(string.Empty);
        this.geometryWarningsBox = f.CreateTextItem(string.Empty, string.Empty);
        this.qualityLabel = f.CreateFolderItem(string.Empty);
        this.qualityWarningsBox = f.CreateTextItem(string.Empty, string.Empty);
        this.fillLabel = f.CreateFolderItem(string.Empty);
        this.fillBox = f.CreateTextItem(string.Empty, string.Empty);
        // The two warning boxes are multiline and read-only, while fillBox is only made read-only.
        this.geometryWarningsBox.SetMultiline(true);
        this.qualityWarningsBox.SetMultiline(true);
        this.geometryWarningsBox.SetReadOnly(true);
        this.qualityWarningsBox.SetReadOnly(true);
        this.fillBox.SetReadOnly(true);
        this.outputTitle = f.CreateGroupItem(string.Empty, null);
        this.outputGrid = f.CreateMultiGroupItem(null);
        this.fileNameLabel = f.CreateFolderItem(ResourceStrings.ResourceString313703030());
        this.fileNameBox = f.CreateTextItem(string.Empty, string.Empty);
        this.extensionLabel = f.CreateFolderItem(string.Empty);
        this.folderBox = f.CreateTextItem(string.Empty, string.Empty);
        // The folder is prefilled once here; RefreshOverview never touches it, and in this class
        // only OnBrowseFolderClick replaces it.
        this.folderBox.SetText(this.GetDefaultSliceFolder());
        this.folderEntry = f.CreateFileEntry(null, ResourceStrings.ResourceString313697798(), null, null);
        this.objectsTitle = f.CreateGroupItem(string.Empty, null);
        this.objectsGrid = f.CreateMultiGroupItem(null);
        // The object summaries carry 15-pixel colour dots (PrintSession.BuildObjectSummaries), a
        // name and two details (RefreshObjectList); the last column takes the rest of the width.
        this.objectList = f.CreateRenderJob<ImageEntry>(15);
        this.objectList.ShowMessage(15, string.Empty, false);
        this.objectList.ShowMessage(150, string.Empty, false);
        this.objectList.ShowMessage(100, string.Empty, false);
        this.objectList.ShowMessage(100, string.Empty, true);
        this.statusLabel = f.CreateFolderItem(string.Empty);
        this.progressText = f.CreateTextItem(string.Empty, string.Empty);
        this.progressBar = f.CreateSeparatorItem();
        this.InitializeCharts(true);
        this.machineGrid.AddColumn(2, true, LabelWidth);
        this.machineGrid.AddColumn(2, false, 100f);
        // Machine grid: the image sits beside the selector, then an empty cell sits beside the
        // settings entry.
        this.machineGrid.AddRow(new object[] { this.machineImage, this.machineList });
        this.machineGrid.AddRow(new object[] { string.Empty, this.machineEntry });
        this.profileGrid.AddColumn(2, true, LabelWidth);
        this.profileGrid.AddColumn(2, false, 100f);
        // Profile grid: the preview sits beside the selector, then each label sits beside its
        // warnings box or the fill box.
        this.profileGrid.AddRow(new object[] { this.profileImage, this.profileList });
        this.profileGrid.AddRow(new object[] { this.geometryLabel, this.geometryWarningsBox });
        this.profileGrid.AddRow(new object[] { this.qualityLabel, this.qualityWarningsBox });
        this.profileGrid.AddRow(new object[] { this.fillLabel, this.fillBox });
        this.headerLabel.AddChild(this.machineGrid);
        this.headerLabel.AddChild(this.profileGrid);
        this.outputGrid.AddColumn(2, true, LabelWidth);
        this.outputGrid.AddColumn(2, false, 100f);
        this.outputGrid.AddRow(new object[] { this.fileNameLabel, this.fileNameBox });
        this.outputGrid.AddRow(new object[] { string.Empty, this.extensionLabel });
        // The browse entry takes the label column here, with the folder box beside it.
        this.outputGrid.AddRow(new object[] { this.folderEntry, this.folderBox });
        this.outputTitle.AddChild(this.outputGrid);
        this.objectsGrid.AddColumns(new float[] { 100f });
        this.objectsGrid.AddRow(new object[] { this.objectList });
        this.objectsGrid.AddRow(new object[] { this.statusLabel });
        this.objectsGrid.AddRow(new object[] { this.progressText });
        this.objectsGrid.AddRow(new object[] { this.progressBar });
        this.objectsTitle.AddChild(this.objectsGrid);
        // Top-level order: selection group, output group, objects group, then the chart.
        this.baseControl.AddItems(new INamedObject[] { this.headerLabel, this.outputTitle, this.objectsTitle, this.chart });
        // Runs before the handlers below are attached, so no event raised while restoring can
        // reach OnMachineSelected or OnProfileSelected. The current machine and profile must be
        // non-null here because Id and PId are read directly.
        this.RestoreSelection(PrintSession.GetCurrentMachine().Id, PrintSession.GetCurrentPrintProfile().PId);
        this.machineList.AddFinished(new EventHandler(this.OnMachineSelected));
        this.profileList.AddFinished(new EventHandler(this.OnProfileSelected));
        this.machineEntry.AddNameChanged(new EventHandler(this.OnEditSettingsClick));
        this.folderEntry.AddNameChanged(new EventHandler(this.OnBrowseFolderClick));
        view.SetCanExecute(new Func<bool>(this.StartSlicing));
        view.SetValidator(new Func<bool>(this.CanLeave));
        // Fills every display from the restored state once all wiring is done.
        this.RefreshOverview();
    }

    // create/save slice
    public string GetDefaultSliceFolder()
    {
        // Checks in order: the data root for one white label when it is set, then the settings
        // file path when hidden mode resets its directory, then the configured default folder,
        // then the last used folder if it still exists, and finally the desktop. For example, no
        // default and a deleted last folder give the desktop.
        if (UiTheme.GetWhiteLabel() == MiteZa.WhiteLabel.DordaNor && !string.IsNullOrEmpty(ModelCacheLoader.GetDataRoot()))
        {
            return ModelCacheLoader.GetDataRoot();
        }

        if (UiTheme.GetIsHidden())
        {
            if (StorageHelper.TryResetDirectory())
            {
                return AppBootstrap.GetSettingsFilePath();
            }
            else
            {
                // After a failed reset the error is shown and the search goes on with the app
                // settings below instead of returning.
                AppBootstrap.GetLogger().ShowError(StringPool.GetString(313569676));
            }
        }

        if (!string.IsNullOrEmpty(PrintSession.GetAppSettings().DefaultSliceFolder))
        {
            return PrintSession.GetAppSettings().DefaultSliceFolder;
        }
        else if (!string.IsNullOrEmpty(PrintSession.GetAppSettings().LastUsedSliceFolder) && System.IO.Directory.Exists(PrintSession.GetAppSettings().LastUsedSliceFolder))
        {
            // Only the last used folder is checked for existence; the configured default is
            // returned as stored.
            return PrintSession.GetAppSettings().LastUsedSliceFolder;
        }
        else
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        }
    }

    /// <summary>
    /// Rebuilds both lists, then selects by id. A null id or an id that is not found makes no
    /// selection call for that list.
    /// </summary>
    public void RestoreSelection(Guid? machineId, Guid? printProfileId)
    {
        // sort printer list
        this.machineList.FObjects = PrintSession.GetAppSettings().Machines2.OrderBy(x => x.Name).ToList();

        if (machineId.HasValue)
        {
            Machine? m = PrintSession.GetAppSettings().Machines2.FirstOrDefault(a => a.Id.Equals(machineId.Value));
            if (m != null)
            {
                this.machineList.FSelectedObject = m;
            }
        }

        // This uses GetPrimaryProfilesSorted, while OnMachineSelected lists the machine's
        // printprofiles sorted by PName directly.
        this.profileList.FObjects = MachineHelpers.GetPrimaryProfilesSorted(this.machineList.FSelectedObject);

        if (printProfileId.HasValue)
        {
            // The id is looked up in the selected machine's printprofiles, not in the list set
            // above, so a machine must be selected at this point.
            PrintProfile? p = this.machineList.FSelectedObject.printprofiles.FirstOrDefault(a => a.PId.Equals(printProfileId.Value));
            if (p != null)
            {
                this.profileList.FSelectedObject = p;
            }
        }

    }

    /// <summary>
    /// Only a confirmed picker changes the folder box; the using block disposes the dialog either
    /// way.
    /// </summary>
    private void OnBrowseFolderClick(object sender, EventArgs e)
    {
        using (ConfirmDialog dialog = AppBootstrap.ResourceProvider.GetStorage())
        {
            if (dialog.ShowPicker())
            {
                this.folderBox.SetText(dialog.GetPath());
            }
        }
    }

    /// <summary>
    /// Joins the trimmed folder and the trimmed file name with the platform separator, strips two
    /// fixed substrings from the name, then replaces a third substring across the whole path. Each
    /// call also saves the untrimmed folder text as LastUsedSliceFolder.
    /// </summary>
    public string BuildOutputPath()
    {
        string result = this.folderBox.GetText().Trim() + FileSystemUtils.GetDirectorySeparator() + this.fileNameBox.GetText().Trim().Replace(StringPool.GetString(313761022), string.Empty).Replace(StringPool.GetString(313769947), string.Empty);
        PrintSession.GetAppSettings().LastUsedSliceFolder = this.folderBox.GetText();
        return result.Replace(StringPool.GetString(313569884), StringPool.GetString(313769947));
    }

    /// <summary>
    /// Both ids are captured before the settings pages open, so that afterwards RestoreSelection
    /// can select the same machine and profile by id in the rebuilt lists.
    /// </summary>
    private void OnEditSettingsClick(object sender, EventArgs e)
    {
        var profileId = this.profileList.FSelectedObject.PId;
        var machineId = this.machineList.FSelectedObject.Id;

        ToolbarCommands.Configuration.LoadSettingsPages(StringPool.GetString(313604185) + PrintSession.GetCurrentMachine().Id.ToString(), StringPool.GetString(313617087));
        this.RestoreSelection(machineId, profileId);
        this.RefreshOverview();
    }

    /// <summary>
    /// The session is updated before refreshing because RefreshOverview reads the machine and
    /// profile from PrintSession, not from the lists. The profile list is repopulated without
    /// selecting a profile here.
    /// </summary>
    private void OnMachineSelected(object sender, EventArgs e)
    {
        var m = this.machineList.FSelectedObject;
        PrintSession.SelectMachine(m.Id);
        this.profileList.FObjects = m.printprofiles.OrderBy(x => x.PName).ToList();
        this.RefreshOverview();
    }

    /// <summary>
    /// As with machines, the session is updated before the refresh reads from it.
    /// </summary>
    private void OnProfileSelected(object sender, EventArgs e)
    {
        PrintSession.SelectPrintProfile(this.profileList.FSelectedObject.PId);
        this.RefreshOverview();
    }

    /// <summary>
    /// The three refreshes run first; the warnings, locks and status then read the current profile
    /// and machine from PrintSession, so callers must update the session beforehand. Every warning
    /// and fill widget's lock is set to the profile's PCanEdit.
    /// </summary>
    private void RefreshOverview()
    {
        this.RefreshPreviews();
        this.RefreshObjectList();
        this.RefreshOutputName();
        // Warnings are computed for the current machine, so they change when either selection
        // changes; the list is joined with one fixed separator.
        this.geometryWarningsBox.SetText(string.Join(StringPool.GetString(313757252), PrintSession.GetCurrentPrintProfile().GetGeometryWarnings(PrintSession.GetCurrentMachine()).ToArray()));
        this.qualityWarningsBox.SetText(string.Join(StringPool.GetString(313757252), PrintSession.GetCurrentPrintProfile().GetQualityWarnings(PrintSession.GetCurrentMachine()).ToArray()));
        this.geometryWarningsBox.SetIsLocked(PrintSession.GetCurrentPrintProfile().PCanEdit);
        this.qualityWarningsBox.SetIsLocked(PrintSession.GetCurrentPrintProfile().PCanEdit);
        this.qualityLabel.SetIsLocked(PrintSession.GetCurrentPrintProfile().PCanEdit);
        this.geometryLabel.SetIsLocked(PrintSession.GetCurrentPrintProfile().PCanEdit);
        this.fillLabel.SetIsLocked(PrintSession.GetCurrentPrintProfile().PCanEdit);
        this.fillBox.SetIsLocked(PrintSession.GetCurrentPrintProfile().PCanEdit);
        this.RefreshStatus();
    }

    /// <summary>
    /// Each preview is redrawn at its image widget's width; a null selection leaves the previous
    /// image in place.
    /// </summary>
    private void RefreshPreviews()
    {
        if (this.machineList.FSelectedObject != null)
        {
            this.machineImage.SetImage(MachineHelpers.RenderMachineThumbnail(this.machineList.FSelectedObject, this.machineImage.GetWidth(), false, false));
        }

        if (this.profileList.FSelectedObject != null)
        {
            this.profileImage.SetImage(this.profileList.FSelectedObject.RenderPreview(this.profileImage.GetWidth()));
        }
    }

    /// <summary>
    /// One row per summary: bitmap, name, then ScaleText and RatioText for the two detail columns.
    /// </summary>
    private void RefreshObjectList()
    {
        this.objectList.Clear();
        List<ImageEntry> entries = PrintSession.BuildObjectSummaries();
        for (int i = 0; i < entries.Count; i++)
        {
            this.objectList.AddItem(entries[i], entries[i].Bitmap, entries[i].Name, new string[] { entries[i].ScaleText, entries[i].RatioText });
        }
    }

    /// <summary>
    /// In hidden mode the BuildJobName result is replaced by a new GUID, so each refresh there
    /// yields a different name.
    /// </summary>
    private void RefreshOutputName()
    {
        this.fileNameBox.SetText(PrintJob.BuildJobName(PrintSession.GetCurrentPrintProfile(), PrintSession.GetCurrentMachine(), PrintSession.GetSlicer().ItemCount()));

        if (UiTheme.GetIsHidden())
        {
            this.fileNameBox.SetText(Guid.NewGuid().ToString());
        }

        // Container formats set their own extension and the alternate label, then return early.
        // Otherwise the extension shows only when Zip is set and the default label is restored, so
        // switching machines resets both.
        if (PrintJob.IsContainerFormat(PrintSession.GetCurrentMachine().SliceFormatId))
        {
            this.extensionLabel.SetText(StringPool.GetString(313757245) + PrintJob.GetContainerExtension(PrintSession.GetCurrentMachine().SliceFormatId, PrintSession.GetCurrentMachine().ZipExtension));
            this.fileNameLabel.SetText(ResourceStrings.ResourceString321());
            return;
        }

        if (PrintSession.GetCurrentMachine().Zip)
        {
            this.extensionLabel.SetText(StringPool.GetString(313757245) + PrintSession.GetCurrentMachine().ZipExtension);
        }
        else
        {
            this.extensionLabel.SetText(string.Empty);
        }

        this.fileNameLabel.SetText(ResourceStrings.ResourceString313703030());
    }

    /// <summary>
    /// UpdateModelCounts runs before Geometry.Volume and the platform and broken-model counts are
    /// read. After the fill text, the first matching case wins: active session, outside platform,
    /// below platform, broken models with warnings on, and too little material. Only when none
    /// match is the label unlocked; the material case sets no lock state.
    /// </summary>
    private void RefreshStatus()
    {
        PrintSession.UpdateModelCounts();
        float volume = PrintSession.Geometry.Volume;
        // Example: a volume of 1100 on a machine with SizeX 100 and SizeY 10 gives 1100 / (1.1 ×
        // 1000) = 1.0.
        float fill = volume / (1.1f * PrintSession.GetCurrentMachine().SizeX * PrintSession.GetCurrentMachine().SizeY);
        this.fillBox.SetText(StringPool.GetString(313569877) + fill.ToString(StringPool.GetString(313765072)) + StringPool.GetString(313618950) + ResourceStrings.LocalizedString180() + StringPool.GetString(313757229));

        if (PrintSession.GetIsSessionActive())
        {
            this.statusLabel.SetIsLocked(true);
            this.statusLabel.SetAlertLevel(AlertLevel.Information);
            this.statusLabel.SetText(ResourceStrings.ResourceText090());
            return;
        }

        if (PrintSession.OutsidePlatformCount > 0)
        {
            this.statusLabel.SetIsLocked(true);
            this.statusLabel.SetAlertLevel(AlertLevel.Warning);
            // A count of 1 uses ResourceText295, and 2 or more use ResourceText300.
            if (PrintSession.OutsidePlatformCount == 1)
            {
                this.statusLabel.SetText(PrintSession.OutsidePlatformCount.ToString() + StringPool.GetString(313760837) + ResourceStrings.ResourceText295());
                return;
            }

            this.statusLabel.SetText(PrintSession.OutsidePlatformCount.ToString() + StringPool.GetString(313760837) + ResourceStrings.ResourceText300());
            return;
        }

        if (PrintSession.BelowPlatformCount > 0)
        {
            this.statusLabel.SetIsLocked(true);
            this.statusLabel.SetAlertLevel(AlertLevel.Warning);
            if (PrintSession.BelowPlatformCount == 1)
            {
                this.statusLabel.SetText(PrintSession.BelowPlatformCount.ToString() + StringPool.GetString(313760837) + ResourceStrings.LocalizedString261());
                return;
            }

            this.statusLabel.SetText(PrintSession.BelowPlatformCount.ToString() + StringPool.GetString(313760837) + ResourceStrings.LocalizedString261());
            return;
        }

        if (PrintSession.BrokenModelCount > 0 && PrintSession.GetAppSettings().WarnForBrokenModelsBeforeSlicing)
        {
            this.statusLabel.SetIsLocked(true);
            this.statusLabel.SetAlertLevel(AlertLevel.Warning);
            this.statusLabel.SetText(PrintSession.BrokenModelCount.ToString() + StringPool.GetString(313760837) + ResourceStrings.ResourceString313696649());
            return;
        }

        // A RequiredMaterialMl of 0 disables this check. Example: a volume of 30 with 50 required
        // shows the message with 50.
        if (volume < PrintSession.GetCurrentMachine().RequiredMaterialMl && PrintSession.GetCurrentMachine().RequiredMaterialMl > 0)
        {
            this.statusLabel.SetAlertLevel(AlertLevel.Information);
            int required = PrintSession.GetCurrentMachine().RequiredMaterialMl;
            this.statusLabel.SetText(ResourceStrings.ResourceText149() + StringPool.GetString(313760777) + required.ToString() + StringPool.GetString(313569867));
            return;
        }

        this.statusLabel.SetIsLocked(false);
    }

    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Each check shows an error and returns false on failure. The order is: empty folder, empty
    /// name, invalid path characters, invalid file name characters, folder existence, export init,
    /// slice file name, and layer mode with anti-aliasing. Every path returns false, including the
    /// one that starts the job.
    /// </summary>
    private bool StartSlicing()
    {
        if (string.IsNullOrEmpty(this.folderBox.GetText()))
        {
            AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString313697798() + StringPool.GetString(313760837) + ResourceStrings.ResourceString203());
            return false;
        }

        if (string.IsNullOrEmpty(this.fileNameBox.GetText()))
        {
            AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString321() + StringPool.GetString(313760837) + ResourceStrings.ResourceString203());
            return false;
        }

        if (!string.IsNullOrEmpty(FileSystemUtils.ListInvalidPathChars(this.folderBox.GetText())))
        {
            AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString313697798() + StringPool.GetString(313760837) + ResourceStrings.GetText304() + StringPool.GetString(313760777) + FileSystemUtils.ListInvalidPathChars(this.folderBox.GetText()));
            return false;
        }

        if (!string.IsNullOrEmpty(FileSystemUtils.ListInvalidFileNameChars(this.fileNameBox.GetText())))
        {
            AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString321() + StringPool.GetString(313760837) + ResourceStrings.GetText304() + StringPool.GetString(313760777) + FileSystemUtils.ListInvalidFileNameChars(this.fileNameBox.GetText()));
            return false;
        }

        // Any exception from the existence check is treated as an unusable folder, with the folder
        // label prefixed to the message.
        try
        {
            if (!System.IO.Directory.Exists(this.folderBox.GetText()))
            {
                AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceText270() + Environment.NewLine + Environment.NewLine + this.folderBox.GetText());
                return false;
            }
        }
        catch (Exception)
        {
            AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString313697798() + StringPool.GetString(313760837) + ResourceStrings.ResourceText270() + Environment.NewLine + Environment.NewLine + this.folderBox.GetText());
            return false;
        }

        // InitExport runs on a PrintJob that is not kept, before any UI change; false aborts with
        // no further message here.
        if (!PrintJob.Create(this.BuildOutputPath(), PrintSession.GetCurrentMachine(), PrintSession.GetCurrentPrintProfile(), null, 0, 0f).InitExport())
        {
            return false;
        }

        // A non-empty format name is shown only as an information message and does not stop
        // slicing.
        string formatNotice = AppBootstrap.GetPrinterService().GetFormatName(PrintSession.GetCurrentMachine().SliceFormatId);
        if (!string.IsNullOrEmpty(formatNotice))
        {
            AppBootstrap.GetLogger().ShowMessage(formatNotice, ResourceStrings.GetString179(), AlertLevel.Information);
        }

        // SliceFileName must contain at least one of three fixed substrings, or slicing is
        // refused.
        if (!PrintSession.GetCurrentMachine().SliceFileName.Contains(StringPool.GetString(313569855)) && !PrintSession.GetCurrentMachine().SliceFileName.Contains(StringPool.GetString(313569837)) && !PrintSession.GetCurrentMachine().SliceFileName.Contains(StringPool.GetString(313569812)))
        {
            AppBootstrap.GetLogger().ShowError(ResourceStrings.LocalizedString1392());
            return false;
        }

        // Adaptive layers on surface angle together with 3D anti-aliasing are rejected as a pair.
        if (PrintSession.GetCurrentPrintProfile().LayerMode == FLayerMode.AdaptiveOnSurfaceAngle && PrintSession.GetCurrentPrintProfile().AntiAliasing3d)
        {
            AppBootstrap.GetLogger().ShowError(ResourceStrings.LocalizedString242() + Environment.NewLine + ResourceStrings.GetText012() + Environment.NewLine + ResourceStrings.GetText094());
            return false;
        }

        // Broken models stop slicing only when the warning setting is on and the user declines the
        // confirmation.
        if (PrintSession.BrokenModelCount > 0 && PrintSession.GetAppSettings().WarnForBrokenModelsBeforeSlicing && !AppBootstrap.GetLogger().Confirm(ResourceStrings.GetText203(), ResourceStrings.ResourceString313696649()))
        {
            return false;
        }

        // From here the job starts: show the profile's machine message, publish ToggleOptions with
        // defaults, deselect all, reset the camera, then publish ToggleOptions with fixed flags.
        MessageHelper.ShowMessageById(NotificationKind.MachineMessage, PrintSession.GetCurrentPrintProfile().PMachineMessageId);
        MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions());
        ToolbarCommands.DeselectAll.RaiseChanged();
        ToolbarCommands.DefaultView.ResetCamera(default(Vector32?), default(Vector32?));
        MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions(true, false, false, true, false, true));
        // BuildOutputPath runs again here and stores LastUsedSliceFolder a second time.
        // ReportProgress and OnSliceFinished become the job's callbacks.
        PrintSession.SetActiveOverlay(new SliceJob2(this.BuildOutputPath(), new ProgressCallback(this.ReportProgress), new CompletionCallback(this.OnSliceFinished), PrintSession.GetCurrentMachine(), PrintSession.GetCurrentPrintProfile()));
        this.SetControlsEnabled(false);
        // This relies on GetActiveOverlay returning the job that was just set.
        PrintSession.GetActiveOverlay().SetActive(false);
        return false;
    }

    /// <summary>
    /// Blocks leaving while a SliceJob2 is the active overlay, and allows it with any other overlay
    /// or none.
    /// </summary>
    private bool CanLeave()
    {
        if (PrintSession.GetActiveOverlay() != null && PrintSession.GetActiveOverlay() is SliceJob2)
        {
            // Open2 runs only if the overlay is open, the user confirms, and an overlay is still
            // set after the dialog; false is returned either way.
            if (PrintSession.GetActiveOverlay().IsOpen() && AppBootstrap.GetLogger().Confirm(ResourceStrings.GetText124(), ResourceStrings.GetText119()) && PrintSession.GetActiveOverlay() != null)
            {
                PrintSession.GetActiveOverlay().Open2();
            }

            return false;
        }

        return true;
    }

    /// <summary>
    /// Hides, rather than disables, the primary series and the input widgets, and sets enabled on
    /// the whole base control. StartSlicing passes false and OnSliceFinished passes true.
    /// </summary>
    private void SetControlsEnabled(bool enabled)
    {
        this.primarySeries.SetIsVisible(enabled);
        this.machineEntry.SetIsVisible(enabled);
        this.folderEntry.SetIsVisible(enabled);
        this.machineList.SetIsVisible(enabled);
        this.profileList.SetIsVisible(enabled);
        this.folderBox.SetIsVisible(enabled);
        this.fileNameBox.SetIsVisible(enabled);
        this.baseControl.SetEnabled(enabled);
    }

    protected override void OnPrimaryChanged(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Runs through InvokeOnMain so the widgets are updated on the main thread. Newlines are
    /// stripped from the message and the bar takes MathUtil.Percent(current, total).
    /// </summary>
    public void ReportProgress(string message, int current, int total, string detail)
    {
        SelectionHelper.InvokeOnMain(() =>
        {
            this.progressText.SetText(message.Replace(Environment.NewLine, string.Empty));
            this.progressBar.SetValue(MathUtil.Percent(current, total));
        });
    }

    /// <summary>
    /// On the main thread: writes the status to the overlay if one is still set, clears it,
    /// restores the controls, resets progress, then passes the produced path to RunAfterSlicing.
    /// </summary>
    public void OnSliceFinished(bool reopen, object result, string statusText)
    {
        SelectionHelper.InvokeOnMain(() =>
        {
            PrintSession.GetActiveOverlay()?.WriteLine(statusText);
            PrintSession.SetActiveOverlay(null);
            this.SetControlsEnabled(true);
            this.progressBar.SetValue(0);
            this.progressText.SetText(string.Empty);

            // A FileExporter passes FilePath as is; a zipped job appends a fixed separator and its
            // ZipExtension; any other job appends a directory separator. A null result passes
            // null.
            if (result != null)
            {
                PrintJob job = (PrintJob)result;
                if (job is FileExporter)
                {
                    ToolbarCommands.Slice.RunAfterSlicing(job.FilePath, reopen);
                }
                else if (job.Zipped)
                {
                    ToolbarCommands.Slice.RunAfterSlicing(string.Concat(job.FilePath, StringPool.GetString(313757245), job.ZipExtension), reopen);
                }
                else
                {
                    ToolbarCommands.Slice.RunAfterSlicing(string.Concat(job.FilePath, FileSystemUtils.GetDirectorySeparator()), reopen);
                }
            }
            else
            {
                ToolbarCommands.Slice.RunAfterSlicing(null, reopen);
            }

            // The base control is refreshed only when not reopening.
            if (!reopen)
            {
                this.baseControl.Refresh();
            }
        });
    }
}
