/*
 * Edits the application's workflows, each an ordered list of named steps that hold ordered command
 * ids, on a page with a workflow list, a step tree and a tree of available commands. Activate only
 * builds and lays out the controls. Deactivate then wires the handlers, fills the command tree and
 * copies the saved workflows into wfs, so it has to run after Activate. Each handler changes wfs
 * and the matching tree rows side by side, and uses the workflow list's selected index to pick the
 * workflow. CanActivate writes copies of wfs back to the app settings.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MiteZa.fsettings;
using MiteZa.fsettings.workflow;
using FTreeListObjects;
using SkiaSharp;

internal sealed class WorkflowEditor : TreeItemBase
{
    /// <summary>
    /// Working copies of the saved workflows. The workflow list shows them in the same order, so a
    /// list index is used directly as an index into this list. Nothing reaches the app settings
    /// until CanActivate copies them back.
    /// </summary>
    private List<FWorkFlow> wfs;
    /// <summary>
    /// True while LoadSteps pushes a workflow's values into the controls, so OnLoadAtStartupChanged
    /// does not write back a value that is only being displayed.
    /// </summary>
    private bool loading;
    private GridLayout mainGrid;
    private Label2 workflowsLabel;
    private GridLayout workflowsGrid;
    private ISelectableList<ImageListItem> workflowList;
    private IFileEntry renameWorkflowButton;
    private IFileEntry addWorkflowButton;
    private IFileEntry deleteWorkflowButton;
    private IFileEntry importWorkflowButton;
    private IFileEntry exportWorkflowButton;
    private Label2 workflowNameLabel;
    private GridLayout workflowGrid;
    private IPreviewItem loadAtStartupCheck;
    /// <summary>
    /// Two-level tree. Step rows carry the step tag string and are keyed by step id, and each one
    /// holds command rows keyed by command title.
    /// </summary>
    private TreeControl workflowTree;
    private IFileEntry moveUpButton;
    private IFileEntry moveDownButton;
    private IFileEntry addStepButton;
    private IFileEntry removeStepButton;
    private IFileEntry renameStepButton;
    private Label2 stepsLabel;
    private GridLayout stepButtonsGrid;
    private GridLayout commandButtonsGrid;
    private IFileEntry addCommandButton;
    private IFileEntry removeCommandButton;
    /// <summary>
    /// Toolbar groups are the top rows and carry the group tag string. Their printable commands are
    /// the children, and each child's tag is the command title.
    /// </summary>
    private TreeControl availableCommandsTree;

    /// <summary>
    /// The page is listed under the name new workflows are given by default.
    /// </summary>
    public WorkflowEditor() : base(nameof(WorkflowEditor), ResourceStrings.ResourceString055(), null, null)
    {
    }

    /// <summary>
    /// Builds the controls and the layout only; Deactivate wires them and loads the workflows. The
    /// workflow list with its rename, add, delete, import and export buttons comes first, then the
    /// tree of available commands with the add and remove buttons, then the selected workflow's
    /// start-up flag and its step tree with the step buttons. Buttons carry the icon and name of
    /// the matching commands (New, Delete, rename part, import and export configuration).
    /// </summary>
    public override void Activate()
    {
        IServiceFactory f = AppBootstrap.ViewRegistry;
        // Local helper that gives a button the thumbnail and tool name of a toolbar command. The
        // move buttons are created without one.
        IFileEntry Button(DocumentBase command) => f.CreateFileEntry(null, string.Empty, command.CreateThumbnail(null), command.GetToolName());
        mainGrid = f.CreateMultiGroupItem(null);
        workflowsLabel = f.CreateGroupItem(ResourceStrings.ResourceString055(), null);
        workflowsGrid = f.CreateMultiGroupItem(null);
        workflowList = f.CreateObjectItem<ImageListItem>(string.Empty, string.Empty);
        renameWorkflowButton = Button(ToolbarCommands.NamedPart);
        addWorkflowButton = Button(ToolbarCommands.NewFile);
        deleteWorkflowButton = Button(ToolbarCommands.DeleteSelection);
        importWorkflowButton = Button(ToolbarCommands.ImportConfig);
        exportWorkflowButton = Button(ToolbarCommands.ExportConfiguration);
        workflowNameLabel = f.CreateGroupItem(string.Empty, null);
        workflowGrid = f.CreateMultiGroupItem(null);
        loadAtStartupCheck = f.CreatePreviewItem(string.Empty, string.Empty, false, string.Empty);
        workflowTree = f.CreateNullItem();
        moveUpButton = f.CreateFileEntry(null, string.Empty, null, null);
        moveDownButton = f.CreateFileEntry(null, string.Empty, null, null);
        addStepButton = Button(ToolbarCommands.NewFile);
        removeStepButton = Button(ToolbarCommands.DeleteSelection);
        renameStepButton = Button(ToolbarCommands.NamedPart);
        stepsLabel = f.CreateGroupItem(string.Empty, null);
        stepButtonsGrid = f.CreateMultiGroupItem(null);
        commandButtonsGrid = f.CreateMultiGroupItem(null);
        addCommandButton = Button(ToolbarCommands.NewFile);
        removeCommandButton = Button(ToolbarCommands.DeleteSelection);
        availableCommandsTree = f.CreateNullItem();
        // Five equal columns put the five workflow buttons on one row under the list.
        workflowsGrid.AddColumns(20f, 20f, 20f, 20f, 20f);
        workflowsGrid.AddRow(workflowList);
        workflowsGrid.AddRow(renameWorkflowButton, addWorkflowButton, deleteWorkflowButton, importWorkflowButton, exportWorkflowButton);
        workflowsLabel.AddChild(workflowsGrid);
        commandButtonsGrid.AddColumns(50f, 50f);
        commandButtonsGrid.AddRow(addCommandButton, removeCommandButton);
        stepButtonsGrid.AddColumns(100f);
        stepButtonsGrid.AddRow(availableCommandsTree);
        stepButtonsGrid.AddRow(commandButtonsGrid);
        stepsLabel.AddChild(stepButtonsGrid);
        workflowGrid.AddColumns(20f, 20f, 20f, 20f, 20f);
        workflowGrid.AddRow(loadAtStartupCheck);
        workflowGrid.AddRow(workflowTree);
        workflowGrid.AddRow(moveUpButton, moveDownButton, addStepButton, removeStepButton, renameStepButton);
        workflowNameLabel.AddChild(workflowGrid);
        // Workflows sit in the left half and the command picker in the right half. The selected
        // workflow's editor takes the next row.
        mainGrid.AddColumns(50f, 50f);
        mainGrid.AddRow(workflowsLabel, stepsLabel);
        mainGrid.AddRow(workflowNameLabel);
        GetHandle().AddItems(new INamedObject[] { mainGrid });
    }

    /// <summary>
    /// Recomputes visibility from the current selections and the workflow count. Add command needs
    /// a selected available command. The move buttons and remove command need a selection in the
    /// step tree. The workflow and picker panels hide when there are no workflows. Call this after
    /// any change to wfs or to a selection.
    /// </summary>
    private void UpdateControls()
    {
        addCommandButton.SetIsVisible(availableCommandsTree.SelectedItem != null);
        moveUpButton.SetIsVisible(workflowTree.SelectedItem != null);
        moveDownButton.SetIsVisible(workflowTree.SelectedItem != null);
        removeCommandButton.SetIsVisible(workflowTree.SelectedItem != null);
        workflowNameLabel.SetIsVisible(wfs.Count > 0);
        stepsLabel.SetIsVisible(wfs.Count > 0);
    }

    public override void Deactivate()
    {
        // Filled once here. Later edits only touch the step tree.
        LoadAvailableCommands();
        addCommandButton.AddNameChanged(AddCommand);
        removeCommandButton.AddNameChanged(RemoveCommand);
        addWorkflowButton.AddNameChanged(AddWorkflow);
        // After confirmation, removes the workflow at the list's selected index, then rebuilds the
        // list, which reselects the first workflow.
        deleteWorkflowButton.AddNameChanged((_, _) =>
        {
            if (wfs.Count == 0)
            {
                return;
            }

            if (AppBootstrap.GetLogger().Confirm(ResourceStrings.GetText121(), ResourceStrings.GetText119()))
            {
                int selectedIndex = workflowList.GetSelectedIndex();
                wfs.RemoveAt(selectedIndex);
                LoadWorkflows();
                UpdateControls();
            }
        });
        renameWorkflowButton.AddNameChanged(RenameWorkflow);

        importWorkflowButton.AddNameChanged((_, _) =>
        {
            // Each chosen file is loaded on its own. A file whose load result logs text is
            // skipped, and the remaining files are still read.
            using (FileDialog dialog = AppBootstrap.ResourceProvider.GetPathProvider())
            {
                if (dialog.Show(UiTheme.uploadMethods, true, true, ResourceStrings.LocalizedString156(), -1))
                {
                    string[] selectedPaths = dialog.GetFileNames();
                    foreach (var path in selectedPaths)
                    {
                        var result = WorkflowStorage.LoadWorkflow(path);
                        if (result.LogTextIfPresent())
                        {
                            continue;
                        }

                        if (result.GetValue() != null)
                        {
                            // An imported workflow is renamed through MakeUniqueName against the
                            // current names before it is added, so it can share a name only if
                            // MakeUniqueName allows it.
                            result.GetValue().Name = TextUtils.MakeUniqueName(wfs.Select(i => i.Name).ToList(), result.GetValue().Name, false, true);
                            wfs.Add(result.GetValue());
                        }
                    }
                }
            }

            // The list is rebuilt and the last workflow selected whether or not the dialog was
            // confirmed.
            LoadWorkflows();
            workflowList.SetSelectedIndex(wfs.Count - 1);
            UpdateControls();
        });

        exportWorkflowButton.AddNameChanged((_, _) =>
        {
            int selectedIndex = workflowList.GetSelectedIndex();
            // Nothing is exported unless the list index points at an existing workflow.
            if (selectedIndex == -1 || !ListExtensions.HasIndex(wfs, selectedIndex))
            {
                return;
            }

            FWorkFlow workFlow = wfs[selectedIndex];
            using (DialogBase dialog = AppBootstrap.ResourceProvider.GetLogger())
            {
                dialog.SetFilter(UiTheme.uploadMethods, false);
                // The suggested file name is the workflow name followed by a fixed suffix from the
                // string pool.
                dialog.SetFileName(workFlow.Name + StringPool.GetString(313758631));
                if (dialog.ShowDialog())
                {
                    // Any text on the save result is logged. The handler does nothing else with
                    // it.
                    WorkflowStorage.SaveWorkflow(dialog.GetFileName(), workFlow).LogTextIfPresent();
                }
            }
        });
        workflowList.AddFinished(OnWorkflowSelected);
        addStepButton.AddNameChanged(AddStep);
        removeStepButton.AddNameChanged(RemoveStep);
        renameStepButton.AddNameChanged(OnRenameStepClicked);
        moveDownButton.AddNameChanged(MoveDown);
        moveUpButton.AddNameChanged(MoveUp);
        loadAtStartupCheck.AddSelectionChanged(OnLoadAtStartupChanged);
        availableCommandsTree.SelectionChanged += OnAvailableCommandSelected;

        // A change of selection in the step tree only affects which buttons are shown.
        workflowTree.SelectionChanged += (_, _) =>
        {
            UpdateControls();
        };
        workflowTree.DoubleClicked += OnStepDoubleClicked;
        // Edits work on clones made by CloneWithNewId rather than on the settings objects
        // themselves.
        wfs = [];
        foreach (FWorkFlow workFlow in PrintSession.GetAppSettings().WorkFlows)
        {
            wfs.Add(workFlow.CloneWithNewId());
        }

        // Fills the list and selects the first workflow, if there is one.
        LoadWorkflows();

        UpdateControls();
    }

    /// <summary>
    /// Writes the check box state into the selected workflow. This is skipped while LoadSteps is
    /// filling the controls and when there are no workflows.
    /// </summary>
    private void OnLoadAtStartupChanged(object a, EventArgs d)
    {
        if (loading)
        {
            return;
        }

        if (wfs.Count == 0)
        {
            return;
        }

        wfs[workflowList.GetSelectedIndex()].LoadAtStartup = loadAtStartupCheck.GetIsSelected();
    }

    private void LoadWorkflows()
    {
        // Each list item carries the workflow's name and its id as text. Rebuilding replaces every
        // item, so callers that need a row other than the first reselect it afterwards.
        workflowList.FObjects = wfs.Select(w => new ImageListItem(w.Name, w.Id.ToString())).ToList();
        if (wfs.Count > 0)
        {
            workflowList.SetSelectedIndex(0);
        }
    }

    private void LoadAvailableCommands()
    {
        ObservableCollection<FTreeItem> items = [];
        // A group appears only if it is shown in the toolbar or the menu. It lists only commands
        // whose Printable returns true, so a group with no printable commands still appears,
        // empty.
        foreach (ToolbarDefinition group in ToolbarCommands.GetToolbarGroups())
        {
            if (!group.IsShownInToolbar() && !group.IsShownInMenu())
            {
                continue;
            }

            FTreeItem groupItem = new FTreeItem();
            groupItem.FName = Localizer.Localize(group.GetTitle());
            groupItem.FKey = group.GetTitle();
            // AddCommand compares against this tag to refuse adding a group row.
            groupItem.FTag = StringPool.GetString(313610044);
            foreach (DocumentBase command in group.GetSubItems().Where(c => c.Printable()))
            {
                FTreeItem commandItem = new FTreeItem();
                commandItem.FName = command.GetToolName();
                commandItem.FKey = command.GetTag();
                // The title is read back from FTag by AddCommand and becomes the id stored in a
                // step's CommandsIds.
                commandItem.FTag = command.Title();
                // Icons are 16-pixel thumbnails. The icon is left unset when no thumbnail is
                // returned.
                SKBitmap skBitmap = command.CreateThumbnail(16);
                if (skBitmap != null)
                {
                    commandItem.FIcon = skBitmap;
                }

                groupItem.FChildren.Add(commandItem);
            }

            items.Add(groupItem);
        }

        availableCommandsTree.Items = items;
    }

    /// <summary>
    /// Rebuilds the step tree for the workflow at the list's selected index. It also shows that
    /// workflow's start-up flag and its name in the workflow panel.
    /// </summary>
    private void LoadSteps()
    {
        loading = true;
        // With no workflows, the tree is emptied and the check box and title keep their last
        // values.
        if (wfs.Count == 0)
        {
            workflowTree.Items = new ObservableCollection<FTreeItem>();
            return;
        }

        FWorkFlow workFlow = wfs[workflowList.GetSelectedIndex()];
        ObservableCollection<FTreeItem> items = [];
        foreach (FWorkFlowStep step in workFlow.Steps)
        {
            FTreeItem stepItem = new FTreeItem();
            stepItem.FName = step.Name;
            stepItem.FKey = step.Id.ToString();
            stepItem.FTag = StringPool.GetString(313609984);
            foreach (string commandId in step.CommandsIds)
            {
                // Ids that no longer resolve to a command, or resolve to one that is not
                // printable, are hidden. They stay in the step's CommandsIds.
                var command = ToolbarCommands.FindCommandByName(commandId);
                if ((command == null) || !command.Printable())
                {
                    continue;
                }

                FTreeItem bouncerItem = new FTreeItem();
                bouncerItem.FName = command.GetToolName();
                // Keyed by title, matching the id stored in CommandsIds, so MoveUp, MoveDown and
                // RemoveCommand look the id up by this key.
                bouncerItem.FKey = command.Title();
                bouncerItem.FTag = command.Title();
                var skBitmap = command.CreateThumbnail(16);
                if (skBitmap != null)
                {
                    bouncerItem.FIcon = skBitmap;
                }

                stepItem.FChildren.Add(bouncerItem);
            }

            items.Add(stepItem);
        }

        loadAtStartupCheck.SetIsSelected(workFlow.LoadAtStartup);
        workflowNameLabel.SetTitle(workFlow.Name);
        workflowTree.Items = items;
        loading = false;
    }

    /// <summary>
    /// Replaces the settings' WorkFlows with a fresh list holding a clone of each working workflow,
    /// so deleted workflows drop out. Returns false.
    /// </summary>
    public override bool CanActivate()
    {
        PrintSession.GetAppSettings().WorkFlows = [];
        foreach (FWorkFlow workFlow in wfs)
        {
            PrintSession.GetAppSettings().WorkFlows.Add(workFlow.CloneWithNewId());
        }

        return false;
    }

    /// <summary>
    /// A cancelled dialog or an empty name leaves the selected workflow as it is.
    /// </summary>
    private void RenameWorkflow(object a, EventArgs d)
    {
        if (wfs.Count == 0)
        {
            return;
        }

        var selectedValue = workflowList.GetSelectedIndex();
        LabelDialog dialog = new LabelDialog(ResourceStrings.ResourceString313703785(), wfs[selectedValue].Name);
        dialog.Update();
        if (!dialog.GetChecked())
        {
            return;
        }

        var name = dialog.GetLabel();
        if (!string.IsNullOrEmpty(name))
        {
            wfs[selectedValue].Name = name;
            LoadWorkflows();
            // LoadWorkflows selects row 0, so the renamed workflow is reselected by its index.
            workflowList.SetSelectedIndex(selectedValue);
            UpdateControls();
        }
    }

    private void AddWorkflow(object a, EventArgs d)
    {
        // The dialog is prefilled with the default workflow name plus a suffix from the string
        // pool.
        LabelDialog dialog = new LabelDialog(ResourceStrings.ResourceString313703785(), ResourceStrings.ResourceString055() + StringPool.GetString(313610033));
        dialog.Update();
        if (!dialog.GetChecked())
        {
            return;
        }

        var name = dialog.GetLabel();
        if (string.IsNullOrEmpty(name))
        {
            // name is emopty
            AppBootstrap.GetLogger().ShowWarning(ResourceStrings.ResourceString313703785());
            return;
        }

        // A name already used by a working workflow is rejected with a warning. List.Contains
        // compares the strings exactly, including case.
        if (wfs.Select(i => i.Name).ToList().Contains(name))
        {
            AppBootstrap.GetLogger().ShowWarning(ResourceStrings.ResourceText202());
            return;
        }

        wfs.Add(new FWorkFlow(name, true));
        LoadWorkflows();
        // Selects the new workflow, which was appended last.
        workflowList.SetSelectedIndex(wfs.Count - 1);
        UpdateControls();
    }

    private void OnWorkflowSelected(object a, EventArgs d)
    {
        LoadSteps();
        UpdateControls();
    }

    private void OnStepDoubleClicked(object a, EventArgs d)
    {
        RenameStep();
    }

    private void OnRenameStepClicked(object a, EventArgs d)
    {
        RenameStep();
    }

    /// <summary>
    /// Only step rows can be renamed. The step is found by matching its id text to the row's FKey.
    /// Both the model and the row are updated in place, so the tree is not rebuilt.
    /// </summary>
    private void RenameStep()
    {
        if (wfs.Count == 0)
        {
            return;
        }

        var selectedValue = workflowTree.SelectedItem;
        if (selectedValue == null)
        {
            return;
        }

        if (!selectedValue.FTag.Equals(StringPool.GetString(313609984)))
        {
            return;
        }

        FWorkFlowStep step = wfs[workflowList.GetSelectedIndex()].Steps.FirstOrDefault(q => q.Id.ToString() == selectedValue.FKey);
        if (step == null)
        {
            return;
        }

        LabelDialog dialog =
            new LabelDialog(ResourceStrings.ResourceString313703785(), step.Name);
        dialog.Update();
        if (!dialog.GetChecked())
        {
            return;
        }

        var name = dialog.GetLabel();

        if (!string.IsNullOrEmpty(name))
        {
            step.Name = name;
            selectedValue.FName = name;
            workflowTree.UpdateItem(selectedValue);
        }
    }

    /// <summary>
    /// Acts only on step rows, after confirmation. The row leaves the tree first, then the step
    /// with that id is removed from the selected workflow, taking its command ids with it.
    /// </summary>
    private void RemoveStep(object a, EventArgs d)
    {
        if (wfs.Count == 0)
        {
            return;
        }

        FTreeItem selectedItem = workflowTree.SelectedItem;
        if (selectedItem == null)
        {
            return;
        }

        if (!selectedItem.FTag.Equals(StringPool.GetString(313609984)))
        {
            return;
        }

        if (!AppBootstrap.GetLogger().Confirm(ResourceStrings.GetText121(), ResourceStrings.GetText119()))
        {
            return;
        }

        workflowTree.RemoveItem(selectedItem);
        FWorkFlowStep step = wfs[workflowList.GetSelectedIndex()].Steps.FirstOrDefault(q => q.Id.ToString() == selectedItem.FKey);
        if (step != null)
        {
            wfs[workflowList.GetSelectedIndex()].Steps.Remove(step);
        }

        UpdateControls();
    }

    /// <summary>
    /// Adds the command selected in the picker to one step of the selected workflow, both in the
    /// tree and in the step's CommandsIds.
    /// </summary>
    private void AddCommand(object o, EventArgs a)
    {
        if (wfs.Count == 0)
        {
            return;
        }

        var selectedItem = availableCommandsTree.SelectedItem;
        if (selectedItem == null)
        {
            return;
        }

        // On a command row FTag holds the command title, which is used as the command id.
        string selectedType = selectedItem.FTag.ToString()!;
        // Group rows carry the group tag and cannot be added.
        if (selectedType.Equals(StringPool.GetString(313610044)))
        {
            return;
        }

        // If the workflow's HasCommand reports this id, a message is shown and nothing is added.
        if (wfs[workflowList.GetSelectedIndex()].HasCommand(selectedType))
        {
            AppBootstrap.GetLogger().ShowMessage(StringPool.GetString(313610231) + selectedType + StringPool.GetString(313757229));
            return;
        }

        // A workflow with no steps has nowhere to put the command.
        if (wfs[workflowList.GetSelectedIndex()].Steps.Count == 0)
        {
            return;
        }

        // The target defaults to the first step row. A selected step row becomes the target
        // instead, while a selected command row is ignored. Example: with steps A and B and a
        // command under B selected, the command goes to A.
        FTreeItem targetItem = workflowTree.Items[0];
        if (workflowTree.SelectedItem != null)
        {
            if (workflowTree.SelectedItem.FTag.Equals(StringPool.GetString(313609984)))
            {
                targetItem = workflowTree.SelectedItem;
            }
        }

        FTreeItem commandItem = CreateCommandItem(selectedType);
        if (commandItem != null)
        {
            workflowTree.AddItem(commandItem, targetItem);
        }

        // The model step is found by the target row's key. If none matches, the tree row has still
        // been added.
        FWorkFlowStep step = wfs[workflowList.GetSelectedIndex()].Steps.FirstOrDefault(s => s.Id.ToString().Equals(targetItem.FKey));
        step?.CommandsIds.Add(selectedType);
        UpdateControls();
    }

    /// <summary>
    /// Builds a command row keyed and tagged by title, like the rows LoadSteps makes. It returns
    /// null only when the id names no command and does not check Printable.
    /// </summary>
    private FTreeItem CreateCommandItem(string commandId)
    {
        DocumentBase command = ToolbarCommands.FindCommandByName(commandId);
        if (command == null)
        {
            return null;
        }

        FTreeItem ds = new FTreeItem();
        ds.FName = command.GetToolName();
        ds.FKey = command.Title();
        ds.FTag = command.Title();
        SKBitmap skBitmap = command.CreateThumbnail(16);
        if (skBitmap != null)
        {
            ds.FIcon = skBitmap;
        }

        return ds;
    }

    /// <summary>
    /// Builds a step row with a child for each command id that resolves to a command.
    /// </summary>
    private FTreeItem CreateStepItem(FWorkFlowStep a)
    {
        FTreeItem ds = new FTreeItem();
        ds.FName = a.Name;
        ds.FKey = a.Id.ToString();
        ds.FTag = StringPool.GetString(313609984);
        foreach (var t in a.CommandsIds)
        {
            FTreeItem commandItem = CreateCommandItem(t);
            if (commandItem != null)
            {
                ds.FChildren.Add(commandItem);
            }
        }

        return ds;
    }

    /// <summary>
    /// Appends a step with the entered name to the selected workflow and adds a matching row.
    /// Cancelling or entering an empty name adds nothing.
    /// </summary>
    private void AddStep(object a, EventArgs d)
    {
        if (wfs.Count == 0)
        {
            return;
        }

        LabelDialog dialog = new LabelDialog(ResourceStrings.ResourceString313703785(), string.Empty);
        dialog.Update();
        if (!dialog.GetChecked())
        {
            return;
        }

        if (string.IsNullOrEmpty(dialog.GetLabel()))
        {
            return;
        }

        FWorkFlowStep step = new FWorkFlowStep(dialog.GetLabel());
        wfs[workflowList.GetSelectedIndex()].Steps.Add(step);
        // No parent is passed, since steps are top-level rows.
        workflowTree.AddItem(CreateStepItem(step), null);
    }

    /// <summary>
    /// Moves the selected row up in the tree, then repeats the move in the model. A step moves
    /// within its workflow's Steps. A command moves within the first step whose CommandsIds
    /// contains its key.
    /// </summary>
    private void MoveUp(object a, EventArgs d)
    {
        if (workflowTree.SelectedItem == null)
        {
            return;
        }

        FTreeItem selectedItem = workflowTree.SelectedItem;
        workflowTree.MoveItemUp(workflowTree.SelectedItem);
        // move step
        if (selectedItem.FTag.Equals(StringPool.GetString(313609984)))
        {
            FWorkFlow wf = wfs[workflowList.GetSelectedIndex()];
            FWorkFlowStep step = wf.Steps.FirstOrDefault(s => s.Id.ToString() == selectedItem.FKey);
            if (step == null)
            {
                return;
            }

            var index = wf.Steps.IndexOf(step);
            wf.Steps.RemoveAt(index);
            // Math.Max keeps the first item in place: index 0 is removed and reinserted at 0,
            // while index 2 goes to 1.
            wf.Steps.Insert(Math.Max(index - 1, 0), step);
        }
        // move button
        else
        {
            string commandId = selectedItem.FKey;
            // The first step containing the id is used, so the same id in a later step is not the
            // one moved.
            FWorkFlowStep ds = wfs[workflowList.GetSelectedIndex()].Steps.FirstOrDefault(s => s.CommandsIds.Contains(commandId));

            if (ds == null)
            {
                return;
            }

            int index = ds.CommandsIds.IndexOf(commandId);
            ds.CommandsIds.RemoveAt(index);
            ds.CommandsIds.Insert(Math.Max(index - 1, 0), commandId);
        }

        // Restores the selection to the moved row so repeated clicks keep moving it.
        workflowTree.SelectedItem = selectedItem;
        UpdateControls();
    }

    /// <summary>
    /// Mirror of MoveUp that moves the selected row and its model item one place down.
    /// </summary>
    private void MoveDown(object a, EventArgs d)
    {
        if (workflowTree.SelectedItem == null)
        {
            return;
        }

        FTreeItem selectedItem = workflowTree.SelectedItem;
        workflowTree.MoveItemDown(workflowTree.SelectedItem);
        // move step
        if (selectedItem.FTag.Equals(StringPool.GetString(313609984)))
        {
            FWorkFlow ls = wfs[workflowList.GetSelectedIndex()];
            FWorkFlowStep step = ls.Steps.FirstOrDefault(s => s.Id.ToString() == selectedItem.FKey);
            if (step == null)
            {
                return;
            }

            var index = ls.Steps.IndexOf(step);
            ls.Steps.RemoveAt(index);
            // After removal the list is one shorter, so Math.Min clamps to its end. With three
            // steps, index 2 is removed leaving a count of 2 and is reinserted at Min(3, 2) = 2,
            // where it was. Index 0 goes to Min(1, 2) = 1.
            var d1 = Math.Min(index + 1, ls.Steps.Count);
            ls.Steps.Insert(d1, step);
        }
        else
        {
            string commandId = selectedItem.FKey;
            FWorkFlowStep step = wfs[workflowList.GetSelectedIndex()].Steps.FirstOrDefault(s =>
                s.CommandsIds.Contains(commandId)
            );

            if (step == null)
            {
                return;
            }

            var index = step.CommandsIds.IndexOf(commandId);
            step.CommandsIds.RemoveAt(index);
            // The same clamp as for steps applies within the step's CommandsIds.
            var d1 = Math.Min(index + 1, step.CommandsIds.Count);
            step.CommandsIds.Insert(d1, commandId);
        }

        workflowTree.SelectedItem = selectedItem;
    }

    /// <summary>
    /// Step rows are ignored, so only command rows are removed: from the tree, and from the
    /// selected workflow via RemoveCommand with the row's key.
    /// </summary>
    private void RemoveCommand(object a, EventArgs d)
    {
        if (workflowTree.SelectedItem == null)
        {
            return;
        }

        if (workflowTree.SelectedItem.FTag.Equals(StringPool.GetString(313609984)))
        {
            return;
        }

        FTreeItem selectedItem = workflowTree.SelectedItem;
        workflowTree.RemoveItem(selectedItem);
        wfs[workflowList.GetSelectedIndex()].RemoveCommand(selectedItem.FKey);
        UpdateControls();
    }

    /// <summary>
    /// Reset only refreshes the page handle and does not reload wfs from the settings.
    /// </summary>
    public override void Reset()
    {
        GetHandle().Refresh();
    }

    private void OnAvailableCommandSelected(object a, EventArgs d)
    {
        UpdateControls();
    }
}
