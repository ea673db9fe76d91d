/*
 * Shows the application's machines as a thumbnail list, with buttons to add, import, export, copy,
 * delete, edit and set a default machine, and to check for and apply remote updates. Activate
 * builds the buttons and layout, and Deactivate hooks the list events and fills the list through
 * LoadMachines. The change handlers edit PrintSession's machine collection and then call
 * LoadMachines again. UpdateButtons shows or hides buttons by how many entries the list's
 * GetResults returns. Updates run as a chain: OnUpdateMachines fills updateQueue and starts one
 * download, and each OnMachineDownloaded replaces the matching machines, merges their profiles by
 * the chosen options and starts the next queued download.
 */
using MiteZa.fui;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

internal sealed class MachineListView : TreeItemBase
{
    public MachineListView() : base(StringPool.GetString(313760790), ResourceStrings.ResourceText064(), typeof(RectangleSceneSetup), null)
    {
    }

    /// <summary>
    /// The button fields are assigned only in Activate, so UpdateButtons, SetControlsEnabled and
    /// the download callbacks need Activate to have run first.
    /// </summary>
    private IFileEntry checkUpdatesButton;

    private IFileEntry updateButton;

    private IFileEntry importButton;

    private IFileEntry exportButton;

    private IFileEntry copyButton;

    private IFileEntry addButton;

    private IFileEntry deleteButton;

    private IFileEntry defaultButton;

    private IFileEntry editButton;

    private GridLayout layout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);

    /// <summary>
    /// Static, so it is set before the instance initializer of machineList reads it. It is also
    /// passed to RenderMachineThumbnail, so list cells and thumbnails share the size 100.
    /// </summary>
    private static readonly int ThumbnailSize = 100;

    private IMessageBox machineList = AppBootstrap.ViewRegistry.CreateMessageBox(ThumbnailSize);

    private ProgressBar progressBar = AppBootstrap.ViewRegistry.CreateSeparatorItem();

    private StatusLabel statusLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);

    /// <summary>
    /// Set from the merge dialog in OnUpdateMachines and read by every OnMachineDownloaded in the
    /// chain, so one choice applies to all queued downloads.
    /// </summary>
    MiteZa.fui.Configuration.Dialogs.MachineUpdateOptions.MergeOptions printProfileOption;
    MiteZa.fui.Configuration.Dialogs.MachineUpdateOptions.MergeOptions supportProfileOption;

    /// <summary>
    /// Creates the buttons as icons of the toolbar commands that do the same thing, with the
    /// command's name as tooltip, hooks their handlers and lays out buttons, list, progress bar
    /// and status. The list handlers and its contents follow in Deactivate.
    /// </summary>
    public override void Activate()
    {
        addButton = CreateCommandButton(ToolbarCommands.NewFile, OnAdd);
        importButton = CreateCommandButton(ToolbarCommands.Import, OnImport);
        exportButton = CreateCommandButton(ToolbarCommands.ExportSelected, OnExport);
        copyButton = CreateCommandButton(ToolbarCommands.Copy, OnCopy);
        deleteButton = CreateCommandButton(ToolbarCommands.DeleteSelection, OnDelete);
        editButton = CreateCommandButton(ToolbarCommands.Configuration, OnEdit);
        defaultButton = CreateCommandButton(ToolbarCommands.MachineSwitch, OnSetDefault);
        checkUpdatesButton = CreateCommandButton(ToolbarCommands.MachineUpdate, OnCheckForUpdates);
        // Unlike the other buttons, this one shows the tool name as its text and gets no tooltip.
        // It shares the MachineUpdate icon with checkUpdatesButton.
        updateButton = AppBootstrap.ViewRegistry.CreateFileEntry(OnUpdateMachines, ToolbarCommands.MachineUpdate.GetToolName(), ToolbarCommands.MachineUpdate.CreateThumbnail(null), null);
        // Seven widths, one per button in the first row, summing to 100 (six at 14 and one at 16).
        layout.AddColumns(new float[] { 14f, 14f, 14f, 14f, 14f, 14f, 16f });
        layout.AddRow(new object[] { addButton, importButton, exportButton, copyButton, deleteButton, editButton, defaultButton });
        layout.AddRow(new object[] { machineList });
        layout.AddRow(new object[] { checkUpdatesButton, updateButton });
        layout.AddRow(new object[] { progressBar });
        layout.AddRow(new object[] { statusLabel });
        GetHandle().AddItems(new INamedObject[] { layout });
    }

    private static IFileEntry CreateCommandButton(DocumentBase command, EventHandler onClick)
    {
        // The text is empty, so the button shows only the command's icon, with the name left to
        // the tooltip.
        return AppBootstrap.ViewRegistry.CreateFileEntry(onClick, string.Empty, command.CreateThumbnail(null), command.GetToolName());
    }

    public override void Deactivate()
    {
        // OnItemActivated casts the sender to a Machine, so it relies on the list raising this
        // event with the item's machine as the sender.
        machineList.AddFinished(new EventHandler(OnListFinished));
        machineList.AddProgressChanged(new EventHandler(OnItemActivated));
        LoadMachines();
    }

    private void OnListFinished(Object sender, EventArgs e)
    {
        UpdateButtons();
    }

    /// <summary>
    /// Holds the TypeIds waiting to be downloaded. OnUpdateMachines fills it and dequeues the first
    /// one, and each successful OnMachineDownloaded dequeues the next.
    /// </summary>
    private Queue<Guid> updateQueue = new Queue<Guid>();

    private void LoadMachines()
    {
        // Cleared first, so a reload replaces the entries instead of adding to them.
        this.machineList.ClearItems();
        // Iterates a name-sorted copy, so the list shows machines alphabetically whatever their
        // stored order.
        foreach (MiteZa.fsettings.Machine machine in PrintSession.GetAppSettings().Machines2.OrderBy((Func<MiteZa.fsettings.Machine, String>)(a => a.Name)).ToList())
        {
            String updateMessage = PrintSession.GetMachineUpdateMessage(machine);
            String text = string.Empty;
            // With an update message, the text is the last-updated line followed by that message.
            if (!string.IsNullOrEmpty(updateMessage))
            {
                text = ResourceStrings.GetString146() + StringPool.GetString(313760777) + machine.LastUpdated.ToString() + Environment.NewLine;
                text += updateMessage;
            }
            else
            {
                text = ResourceStrings.GetString146() + StringPool.GetString(313760777) + machine.LastUpdated.ToString() + Environment.NewLine;
                if (!string.IsNullOrEmpty(machine.UserRemarks))
                {
                    // This assignment replaces the last-updated line, so a machine with remarks
                    // shows only the remarks header and the remarks.
                    text = ResourceStrings.GetString133() + StringPool.GetString(313761014) + Environment.NewLine + machine.UserRemarks;
                }
            }

            // The machine is passed as the item's object, and GetResults later yields these
            // objects, which the foreach loops cast back to Machine.
            this.machineList.ShowMessage(machine.Name, MachineHelpers.RenderMachineThumbnail(machine, ThumbnailSize, false, true), text, machine);
        }

        this.UpdateButtons();
    }

    /// <summary>
    /// One manager runs both the machine-list download and each single-machine download.
    /// </summary>
    private SettingsManager settingsManager = new SettingsManager();

    /// <summary>
    /// Rules: with no selection, export, copy, delete, default and edit are hidden. With a
    /// selection, export and copy show, and delete shows unless every machine is selected, so at
    /// least one machine always remains. Default and edit show only for exactly one selection.
    /// Example: with 3 machines and 3 selected, delete is hidden; with 1 selected, all five show.
    /// The update button shows when any selected machine is outdated. The add, import and check
    /// buttons are never changed here.
    /// </summary>
    private void UpdateButtons()
    {
        int selectedCount = this.machineList.GetResults().Count;
        this.updateButton.SetIsVisible(false);
        if (selectedCount == 0)
        {
            exportButton.SetIsVisible(false);
            copyButton.SetIsVisible(false);
            deleteButton.SetIsVisible(false);
            defaultButton.SetIsVisible(false);
            editButton.SetIsVisible(false);
        }
        else if (selectedCount > 0)
        {
            exportButton.SetIsVisible(true);
            copyButton.SetIsVisible(true);
            deleteButton.SetIsVisible(true);
            if (selectedCount == PrintSession.GetAppSettings().Machines2.Count)
            {
                deleteButton.SetIsVisible(false);
            }
            defaultButton.SetIsVisible(false);
            editButton.SetIsVisible(false);
            if (selectedCount == 1)
            {
                defaultButton.SetIsVisible(true);
                editButton.SetIsVisible(true);
            }

            bool anyOutdated = false;
            foreach (MiteZa.fsettings.Machine transItem in this.machineList.GetResults())
            {
                if (PrintSession.IsMachineOutdated(transItem))
                {
                    anyOutdated = true;
                }
            } // End foreach

            if (anyOutdated)
            {
                updateButton.SetIsVisible(true);
            }
            else
            {
                updateButton.SetIsVisible(false);
            }
        }
    }

    /// <summary>
    /// Returns a new list on each call, so OnDelete and OnMachineDownloaded can remove machines
    /// from Machines2 while looping over it.
    /// </summary>
    private List<MiteZa.fsettings.Machine> GetSelectedMachines()
    {
        List<MiteZa.fsettings.Machine> machines = new List<MiteZa.fsettings.Machine>();
        foreach (MiteZa.fsettings.Machine transItem in this.machineList.GetResults())
        {
            machines.Add(transItem);
        }

        return machines;
    }

    private void OnSetDefault(object sender, EventArgs e)
    {
        // FirstOrDefault lets an empty selection skip the change, but the list is still reloaded.
        MiteZa.fsettings.Machine machine = this.GetSelectedMachines().FirstOrDefault();
        if (machine != null)
        {
            MachineHelpers.ToggleDefaultMachine(machine);
            MessageBus.GetInstance().Publish(new MachinesChangedMessage());
        }

        this.LoadMachines();
    }

    /// <summary>
    /// Publishes the same message OnEdit does for the given machine, so activating an item acts
    /// like pressing edit on it.
    /// </summary>
    private void OnItemActivated(object sender, EventArgs e)
    {
        MiteZa.fsettings.Machine machine = (MiteZa.fsettings.Machine)sender;
        MessageBus.GetInstance().Publish(new TextPayload(StringPool.GetString(313604185) + machine.Id.ToString()));
    }

    private void OnEdit(object sender, EventArgs e)
    {
        // First needs a selection; editButton is visible only when exactly one machine is
        // selected.
        MessageBus.GetInstance().Publish(new TextPayload(StringPool.GetString(313604185) + this.GetSelectedMachines().First().Id.ToString()));
    }

    private void OnExport(object sender, EventArgs e)
    {
        if (this.GetSelectedMachines().Count == 0)
        {
            AppBootstrap.GetLogger().ShowInfo(ResourceStrings.ResourceString313703934());
            return;
        }

        // A single machine goes to a file the user names; several machines go into a folder the
        // user picks, one file each.
        if (this.GetSelectedMachines().Count == 1)
        {
            MiteZa.fsettings.Machine mach = this.GetSelectedMachines().First();
            DialogBase saveDialog = AppBootstrap.ResourceProvider.GetLogger();
            try
            {
                // A single filter whose description and pattern are both
                // UiTheme.GetDisplayLabel().
                saveDialog.SetFilter(new List<TypeKey>()
                {
                    new TypeKey(UiTheme.GetDisplayLabel(), UiTheme.GetDisplayLabel())
                }, false);
                if (saveDialog.ShowDialog())
                {
                    try
                    {
                        MachineHelpers.ExportMachineToXml(saveDialog.GetFileName(), mach);
                        String warning = string.Empty;
                        // If any print profile has PCanExport false, an extra notice is added to
                        // the success message.
                        if (mach.printprofiles.Count((MiteZa.fsettings.PrintProfile io) => !io.PCanExport) > 0)
                        {
                            warning = Environment.NewLine + Environment.NewLine + ResourceStrings.ResourceText047();
                        }
                        AppBootstrap.GetLogger().ShowInfo(ResourceStrings.ResourceString274() + Environment.NewLine + saveDialog.GetFileName() + warning);
                    }
                    catch (Exception ex)
                    {
                        AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString228() + StringPool.GetString(313760777) + ex.Message);
                    }
                }
            }
            finally
            {
                // Disposed in finally, so the dialog is released whether it was cancelled or the
                // export threw.
                if (saveDialog != null)
                {
                    saveDialog.Dispose();
                }
            }
        }
        else if (this.GetSelectedMachines().Count > 1)
        {
            ConfirmDialog folderDialog = AppBootstrap.ResourceProvider.GetStorage();
            try
            {
                if (folderDialog.ShowPicker())
                {
                    try
                    {
                        String warning = string.Empty;
                        foreach (MiteZa.fsettings.Machine mach in this.GetSelectedMachines())
                        {
                            // Each file is named by the sanitized machine name plus the same
                            // UiTheme label used as the single-file filter.
                            MachineHelpers.ExportMachineToXml(folderDialog.GetPath() + FileSystemUtils.GetDirectorySeparator() + FileSystemUtils.SanitizeFileName(mach.Name) + UiTheme.GetDisplayLabel(), mach);
                            // The warning is set once any exported machine has a non-exportable
                            // print profile, and it is shown once for the whole batch.
                            if (mach.printprofiles.Count((MiteZa.fsettings.PrintProfile io) => !io.PCanExport) > 0)
                            {
                                warning = Environment.NewLine + Environment.NewLine + ResourceStrings.ResourceText047();
                            }
                        } // End foreach
                        AppBootstrap.GetLogger().ShowInfo(ResourceStrings.ResourceString274() + Environment.NewLine + folderDialog.GetPath() + warning);
                    }
                    catch (Exception ex)
                    {
                        // An exception ends the loop, so files already written stay in place and
                        // the rest are skipped.
                        AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString228() + StringPool.GetString(313760777) + ex.Message);
                    }
                }
            }
            finally
            {
                if (folderDialog != null)
                {
                    folderDialog.Dispose();
                }
            }
        }
    }

    private void OnImport(object sender, EventArgs e)
    {
        using (FileDialog openDialog = AppBootstrap.ResourceProvider.GetPathProvider())
        {
            if (openDialog.Show(UiTheme.layerOptions, true, true, ResourceStrings.LocalizedString170(), -1))
            {
                // Each file is imported on its own, and a report is shown per file, marked as an
                // error when the import did not succeed.
                foreach (string fileName in openDialog.GetFileNames())
                {
                    MachineHelpers.ImportMachineFile(fileName, out bool success, out String message);
                    AppBootstrap.GetLogger().ShowReport(message, !success);
                }
                // Reloaded only when the dialog was accepted.
                this.LoadMachines();
            }
        }
    }

    private void OnCopy(object sender, EventArgs e)
    {
        if (this.GetSelectedMachines().Count == 0)
        {
            AppBootstrap.GetLogger().ShowInfo(ResourceStrings.ResourceString313703934());
            return;
        }

        foreach (MiteZa.fsettings.Machine mach in this.GetSelectedMachines())
        {
            // Each clone is added to Machines2 before MakeMachineNameUnique is called on it.
            MiteZa.fsettings.Machine copy = MachineHelpers.CloneMachine(mach);
            PrintSession.GetAppSettings().Machines2.Add(copy);
            PrintSession.MakeMachineNameUnique(copy);
        } // End foreach -> int [list]

        MessageBus.GetInstance().Publish(new MachinesChangedMessage());

        this.LoadMachines();
    }

    private void OnDelete(object sender, EventArgs e)
    {
        // Refuses when only one machine exists or the selection covers all machines, so at least
        // one machine remains for the First() call below. Example: with 2 machines and 2 selected,
        // the notice is shown and nothing is removed. This check runs before the empty-selection
        // check.
        if (PrintSession.GetAppSettings().Machines2.Count == 1 || this.GetSelectedMachines().Count == PrintSession.GetAppSettings().Machines2.Count)
        {
            AppBootstrap.GetLogger().ShowInfoWithTitle(ResourceStrings.ResourceText059(), ResourceStrings.ResourceString218());
            return;
        }

        if (this.GetSelectedMachines().Count == 0)
        {
            AppBootstrap.GetLogger().ShowInfo(ResourceStrings.ResourceString313703934());
            return;
        }

        if (AppBootstrap.GetLogger().Confirm(ResourceStrings.ResourceText058(), ResourceStrings.ResourceString313703589()))
        {
            Boolean currentRemoved = false;
            foreach (MiteZa.fsettings.Machine mach in this.GetSelectedMachines())
            {
                PrintSession.GetAppSettings().Machines2.Remove(mach);
                // Compared by reference against the current machine. If that machine was removed,
                // the first remaining machine becomes current.
                if (mach == PrintSession.GetCurrentMachine())
                {
                    currentRemoved = true;
                }
            } // End foreach -> int [list]
            if (currentRemoved)
            {
                PrintSession.SelectMachine(PrintSession.GetAppSettings().Machines2.First().Id);
            }
        }

        // Publishing and reloading also happen when the user declines the confirmation.
        MessageBus.GetInstance().Publish(new MachinesChangedMessage());

        this.LoadMachines();
    }

    private void OnAdd(object sender, EventArgs e)
    {
        // The message and reload follow whatever the view model's Update did.
        new MachineSelectionViewModel(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313594145), true)).Update();
        MessageBus.GetInstance().Publish(new MachinesChangedMessage());
        this.LoadMachines();
    }

    /// <summary>
    /// Hides the list, update and check buttons while disabled, and clears the status text in both
    /// directions. Enabling shows updateButton unconditionally, so callers follow with
    /// UpdateButtons or LoadMachines to hide it again when nothing is outdated.
    /// </summary>
    private void SetControlsEnabled(bool enabled)
    {
        machineList.SetIsVisible(enabled);
        updateButton.SetIsVisible(enabled);
        checkUpdatesButton.SetIsVisible(enabled);
        progressBar.SetIsLocked(!enabled);

        this.statusLabel.SetFileName(string.Empty);
    }

    private void OnCheckForUpdates(object sender, EventArgs e)
    {
        this.SetControlsEnabled(false);
        // Both callbacks are passed to the manager, and the completion callback re-enables the
        // controls.
        settingsManager.DownloadMachineList(2, new ProgressCallback(OnWorkerProgressChanged), new CompletionCallback(OnMachineListDownloaded), false);
    }

    private void OnMachineListDownloaded(Boolean failed, object result, string error)
    {
        this.SetControlsEnabled(true);
        if (failed)
        {
            // A pool string is removed from the error text before it is shown.
            AppBootstrap.GetLogger().ShowError(error.Replace(StringPool.GetString(313761006), string.Empty));
        }
        else
        {
            // Stored on PrintSession, so other code can read the downloaded list.
            PrintSession.RemoteMachines = ((List<MiteZa.fsettings.FMachineListDto>)result);

            Int32 updateCount = 0;
            foreach (MiteZa.fsettings.Machine localMachine in PrintSession.GetAppSettings().Machines2)
            {
                // Matched by TypeId; only the first remote entry with that TypeId is used.
                MiteZa.fsettings.FMachineListDto remoteMachine = PrintSession.RemoteMachines.FirstOrDefault(a => a.TypeId == localMachine.TypeId);
                if (remoteMachine != null)
                {
                    // A machine counts as updatable only if the remote LastUpdate is later than
                    // the local LastUpdated and the remote comment is non-empty. Equal timestamps
                    // or an empty comment do not count.
                    if (localMachine.LastUpdated < remoteMachine.LastUpdate && !String.IsNullOrEmpty(remoteMachine.LastUpdateComment))
                    {
                        // Found remote machine candidate
                        PrintSession.HasUpdatedMachines = true;
                        updateCount++;
                    }
                }
            } // End foreach -> int [list]

            // Reloaded so the list texts are rebuilt after RemoteMachines has changed.
            this.LoadMachines();
            if (updateCount == 0)
            {
                AppBootstrap.GetLogger().ShowInfo(ResourceStrings.ResourceText248());
            }
            else
            {
                AppBootstrap.GetLogger().ShowInfo(ResourceStrings.GetString105() + Environment.NewLine + ResourceStrings.GetString102());
            }
        }

        // Set whether or not the download failed.
        PrintSession.IsVersionListLoaded = true;

        this.SetControlsEnabled(true);
        this.UpdateButtons();
    }

    private void OnUpdateMachines(object sender, EventArgs e)
    {
        // Only outdated machines are queued, and Contains stops duplicates. Two selected machines
        // of the same TypeId share one download, and OnMachineDownloaded replaces both from that
        // one result.
        foreach (MiteZa.fsettings.Machine mach in this.GetSelectedMachines())
        {
            if (PrintSession.IsMachineOutdated(mach))
            {
                if (!this.updateQueue.Contains(mach.TypeId))
                {
                    this.updateQueue.Enqueue(mach.TypeId);
                }
            }
        } // End foreach -> int [list]

        if (this.updateQueue.Count > 0)
        {
            // Optionen abfragen
            MergeOptionsDialog mergeDialog = new MergeOptionsDialog(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313609751), true));
            mergeDialog.Update();
            if (mergeDialog.Cancelled)
            {
                // abgebrochen
                return;
            }

            this.printProfileOption = mergeDialog.PrimaryMergeOption;
            this.supportProfileOption = mergeDialog.SecondaryMergeOption;

            // When both options are TakeNew, all old profiles would be dropped, so a warning must
            // be confirmed; declining returns before any download starts.
            if ((printProfileOption == MiteZa.fui.Configuration.Dialogs.MachineUpdateOptions.MergeOptions.TakeNew &&
                 supportProfileOption == MiteZa.fui.Configuration.Dialogs.MachineUpdateOptions.MergeOptions.TakeNew) &&
                !AppBootstrap.GetLogger().ConfirmWithLevel(ResourceStrings.GetText125(), ResourceStrings.GetText119(), AlertLevel.Warning))
            {
                return;
            }

            SetControlsEnabled(false);
            statusLabel.SetFileName(ResourceStrings.GetText301());
            // Only the first id starts here; OnMachineDownloaded dequeues the rest one at a time.
            UpdateMachine(updateQueue.Dequeue());
        }
    }

    void UpdateMachine(Guid guid)
    {
        DebugDraw.LogDebugOutput(StringPool.GetString(313609972) + Thread.CurrentThread.ManagedThreadId);
        // The thread id is logged so it can be compared with the ids logged in the callbacks.
        this.settingsManager.DownloadMachine(101, guid, true, new ProgressCallback(OnWorkerProgressChanged), new CompletionCallback(OnMachineDownloaded));
    }

    void OnWorkerProgressChanged(String message, int progress, int step, string detail)
    {
        DebugDraw.LogDebugOutput(message + StringPool.GetString(313609767) + Thread.CurrentThread.ManagedThreadId);
        // The message and progress are copied into locals that the lambda captures. The status
        // label and progress bar are then updated through SelectionHelper.InvokeOnMain, with the
        // thread id logged before and inside.
        var cat = message;
        var prog = progress;
        SelectionHelper.InvokeOnMain(new Action(() =>
        {
            DebugDraw.LogDebugOutput(cat + StringPool.GetString(313609767) + Thread.CurrentThread.ManagedThreadId);
            statusLabel.SetFileName(cat);
            progressBar.SetValue(prog);
        })); // End lambda expression
    }

    void OnMachineDownloaded(Boolean failed, object result, string error)
    {
        DebugDraw.LogDebugOutput(StringPool.GetString(313609939) + Thread.CurrentThread.ManagedThreadId);
        // On failure, the error is shown only if it has text, the controls are re-enabled and no
        // further id is dequeued.
        if (failed)
        {
            if (!string.IsNullOrEmpty(error))
            {
                AppBootstrap.GetLogger().ShowError(error.Replace(StringPool.GetString(313761006), string.Empty));
            }
            this.SetControlsEnabled(true);
            this.UpdateButtons();
        }
        else
        {
            // A null result on success skips the replacement, but the chain still moves to the
            // next queued id.
            if (result != null)
            {
                foreach (MiteZa.fsettings.Machine localMachine in this.GetSelectedMachines())
                {
                    if (localMachine != null)
                    {
                        // Replaces every selected machine that is still outdated and has the
                        // downloaded TypeId.
                        if (PrintSession.IsMachineOutdated(localMachine) && localMachine.TypeId == ((MiteZa.fsettings.Machine)result).TypeId)
                        {
                            String nameoldmachine = localMachine.Name;
                            PrintSession.GetAppSettings().Machines2.Remove(localMachine);
                            // CloneMachine is called once for each match, so each replaced machine
                            // gets its own copy of the downloaded machine.
                            MiteZa.fsettings.Machine newMachine = MachineHelpers.CloneMachine((MiteZa.fsettings.Machine)result);
                            // Restore old
                            newMachine.Name = nameoldmachine;
                            // Passes the default flag from the old machine to the new one through
                            // ToggleDefaultMachine.
                            if (localMachine.Default)
                            {
                                MachineHelpers.ToggleDefaultMachine(newMachine);
                            }

                            PrintSession.GetAppSettings().Machines2.Add(newMachine);
                            // TakeNew keeps only the downloaded profiles. TakeOld clears them and
                            // copies all old ones. Merge keeps the downloaded ones and adds old
                            // ones whose PName is not present. Example: with downloaded A and B
                            // and old B and C, Merge gives A, B (downloaded) and C, and TakeOld
                            // gives clones of the old B and C.
                            if (this.printProfileOption != MiteZa.fui.Configuration.Dialogs.MachineUpdateOptions.MergeOptions.TakeNew)
                            {
                                if (printProfileOption == MiteZa.fui.Configuration.Dialogs.MachineUpdateOptions.MergeOptions.TakeOld)
                                {
                                   newMachine.printprofiles.Clear();  
                                }
                                
                                foreach (MiteZa.fsettings.PrintProfile prf in localMachine.printprofiles)
                                {
                                    // PName has to be unique
                                    if (printProfileOption != MiteZa.fui.Configuration.Dialogs.MachineUpdateOptions.MergeOptions.Merge 
                                        || !newMachine.printprofiles.Any(a => a.PName.Equals(prf.PName)))
                                    {
                                        newMachine.printprofiles.Add(prf.CloneForMachine(localMachine, newMachine, false, string.Empty));
                                    }    
                                } // End foreach -> [list]
                            } // End if

                            // Support profiles follow the same three rules, with SName in place of
                            // PName.
                            if (this.supportProfileOption != MiteZa.fui.Configuration.Dialogs.MachineUpdateOptions.MergeOptions.TakeNew)
                            {
                                if (supportProfileOption == MiteZa.fui.Configuration.Dialogs.MachineUpdateOptions.MergeOptions.TakeOld)
                                {
                                    newMachine.supportprofiles.Clear();
                                }
                                foreach (MiteZa.fsettings.SupportProfile prf in localMachine.supportprofiles)
                                {
                                    // SName has to be unique
                                    if (supportProfileOption != MiteZa.fui.Configuration.Dialogs.MachineUpdateOptions.MergeOptions.Merge 
                                        || !newMachine.supportprofiles.Any(a => a.SName.Equals(prf.SName)))
                                    {
                                        MiteZa.fsettings.SupportProfile supportProfile = prf.CloneForMachine(newMachine.Id, false, string.Empty);
                                        newMachine.supportprofiles.Add(supportProfile);
                                    }    
                                } // End foreach -> [list]
                            } // End if

                            // Compared by Id, and the new machine has its own Id, so the current
                            // selection moves to it.
                            if (PrintSession.GetCurrentMachine().Id == localMachine.Id)
                            {
                                PrintSession.SelectMachine(newMachine.Id);
                            }

                            // Published with the old machine's Id and the same pool-string prefix
                            // that OnEdit uses.
                            MessageBus.GetInstance().Publish(new TextTag(StringPool.GetString(313604185) + localMachine.Id.ToString()));
                        }
                    }
                } // End foreach -> int [list]
            }

            if (updateQueue.Count > 0)
            {
                // next UpdateMachine
                UpdateMachine(updateQueue.Dequeue());
            }
            else
            {
                // After the last download, one change message is sent, the controls are re-enabled
                // and the list is rebuilt.
                MessageBus.GetInstance().Publish(new MachinesChangedMessage());
                this.SetControlsEnabled(true);
                this.LoadMachines();
                this.UpdateButtons();
            }
        }
    }

    public override void Reset()
    {
        GetHandle().Refresh();
    }

    public override bool CanActivate()
    {
        return false;
    }
}
