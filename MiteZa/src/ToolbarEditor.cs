/*
 * Edits the application's toolbars on a settings page. Activate creates and lays out the controls,
 * and Deactivate must follow: it wires their handlers and clones the saved toolbars into a working
 * list. Handlers change only those copies; CanActivate writes them back to the app settings and
 * reports whether any toolbar's commands or shortcuts changed. The toolbar list's selected index
 * addresses the working list, and each toolbar's CommandsIds and FShortCuts are parallel lists
 * kept aligned by index.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MiteZa.fsettings;
using MiteZa.fservices.KeyService;
using FTreeListObjects;
using SkiaSharp;

sealed class ToolbarEditor : TreeItemBase
{
    /// <summary>
    /// Working copies of the saved toolbars, cloned in Deactivate and copied back in CanActivate.
    /// Their order is the order shown in toolbarList, so one index addresses the same toolbar in
    /// both.
    /// </summary>
    private List<MiteZa.fsettings.FToolbar> toolbars;

    private GridLayout mainLayout;

    private Label2 toolbarsLabel;

    private GridLayout toolbarsLayout;

    private ISelectableList<ImageListItem> toolbarList;

    private IFileEntry moveToolbarUpButton;

    private IFileEntry moveToolbarDownButton;

    private IFileEntry renameToolbarButton;

    private IFileEntry addToolbarButton;

    private IFileEntry deleteToolbarButton;

    private Label2 toolbarTitleLabel;

    private GridLayout commandsLayout;

    private IPreviewItem showInMenuCheck;

    private IPreviewItem showInToolbarCheck;

    /// <summary>
    /// Commands of the selected toolbar. The current selection is read through GetResults, and
    /// every handler acts on the first selected entry only.
    /// </summary>
    private IRenderJob<DocumentBase> commandList;

    private IFileEntry moveCommandUpButton;

    private IFileEntry moveCommandDownButton;

    private Label2 commandNameLabel;

    private GridLayout shortcutLayout;

    /// <summary>
    /// Shows the shortcut of the one selected command and raises the key-capture event handled by
    /// OnShortcutKeyCaptured.
    /// </summary>
    private TextBox2 shortcutTextBox;

    private Label2 shortcutLabel;

    private GridLayout availableLayout;

    private GridLayout buttonsLayout;

    private IFileEntry addCommandButton;

    private IFileEntry removeCommandButton;

    /// <summary>
    /// Tree of the commands that may be added, grouped as built in FillAvailableCommands. Group
    /// nodes carry a marker tag so AddCommand can refuse them.
    /// </summary>
    private TreeControl availableCommandsTree;

    /// <summary>
    /// The page is listed under the name new toolbars are given by default.
    /// </summary>
    public ToolbarEditor() : base(nameof(ToolbarEditor), ResourceStrings.ResourceString055(), null, null)
    {
    }

    /// <summary>
    /// Builds the controls and the layout only; Deactivate wires them and loads the toolbars. The
    /// toolbar list with its order, rename, add and delete buttons comes first, then the selected
    /// toolbar's flags, commands with their order buttons and the shortcut of the selected command,
    /// then the tree of available commands with the add and remove buttons. Add and delete buttons
    /// carry the icon and name of the New and Delete commands.
    /// </summary>
    public override void Activate()
    {
        IServiceFactory f = AppBootstrap.ViewRegistry;
        mainLayout = f.CreateMultiGroupItem(null);
        toolbarsLabel = f.CreateGroupItem(ResourceStrings.ResourceString055(), null);
        toolbarsLayout = f.CreateMultiGroupItem(null);
        toolbarList = f.CreateObjectItem<ImageListItem>(string.Empty, string.Empty);
        moveToolbarUpButton = f.CreateFileEntry(null, string.Empty, null, null);
        moveToolbarDownButton = f.CreateFileEntry(null, string.Empty, null, null);
        renameToolbarButton = f.CreateFileEntry(null, string.Empty, null, null);
        addToolbarButton = f.CreateFileEntry(null, string.Empty, ToolbarCommands.NewFile.CreateThumbnail(null), ToolbarCommands.NewFile.GetToolName());
        deleteToolbarButton = f.CreateFileEntry(null, string.Empty, ToolbarCommands.DeleteSelection.CreateThumbnail(null), ToolbarCommands.DeleteSelection.GetToolName());
        toolbarTitleLabel = f.CreateGroupItem(string.Empty, null);
        commandsLayout = f.CreateMultiGroupItem(null);
        showInMenuCheck = f.CreatePreviewItem(string.Empty, string.Empty, false, string.Empty);
        showInToolbarCheck = f.CreatePreviewItem(string.Empty, string.Empty, false, string.Empty);
        commandList = f.CreateRenderJob<DocumentBase>(20);
        commandList.ShowMessage(0, string.Empty, true);
        moveCommandUpButton = f.CreateFileEntry(null, string.Empty, null, null);
        moveCommandDownButton = f.CreateFileEntry(null, string.Empty, null, null);
        commandNameLabel = f.CreateGroupItem(string.Empty, null);
        shortcutLayout = f.CreateMultiGroupItem(null);
        shortcutTextBox = f.CreateTextItem(string.Empty, string.Empty);
        shortcutLabel = f.CreateGroupItem(string.Empty, null);
        availableLayout = f.CreateMultiGroupItem(null);
        buttonsLayout = f.CreateMultiGroupItem(null);
        addCommandButton = f.CreateFileEntry(null, string.Empty, ToolbarCommands.NewFile.CreateThumbnail(null), ToolbarCommands.NewFile.GetToolName());
        removeCommandButton = f.CreateFileEntry(null, string.Empty, ToolbarCommands.DeleteSelection.CreateThumbnail(null), ToolbarCommands.DeleteSelection.GetToolName());
        availableCommandsTree = f.CreateNullItem();
        // Five columns of 20 give the five toolbar buttons one shared row, and the list sits alone
        // in the row above.
        toolbarsLayout.AddColumns(20f, 20f, 20f, 20f, 20f);
        toolbarsLayout.AddRow(toolbarList);
        toolbarsLayout.AddRow(moveToolbarUpButton, moveToolbarDownButton, renameToolbarButton, addToolbarButton, deleteToolbarButton);
        toolbarsLabel.AddChild(toolbarsLayout);
        shortcutLayout.AddColumns(100f);
        shortcutLayout.AddRow(shortcutTextBox);
        commandNameLabel.AddChild(shortcutLayout);
        commandsLayout.AddColumns(50f, 50f);
        commandsLayout.AddRow(showInMenuCheck, showInToolbarCheck);
        commandsLayout.AddRow(commandList);
        commandsLayout.AddRow(moveCommandUpButton, moveCommandDownButton);
        commandsLayout.AddRow(commandNameLabel);
        toolbarTitleLabel.AddChild(commandsLayout);
        buttonsLayout.AddColumns(50f, 50f);
        buttonsLayout.AddRow(addCommandButton, removeCommandButton);
        availableLayout.AddColumns(100f);
        availableLayout.AddRow(availableCommandsTree);
        availableLayout.AddRow(buttonsLayout);
        shortcutLabel.AddChild(availableLayout);
        // The toolbar list goes on the left and the available-commands tree on the right, with the
        // selected toolbar's commands in the full row below.
        mainLayout.AddColumns(50f, 50f);
        mainLayout.AddRow(toolbarsLabel, shortcutLabel);
        mainLayout.AddRow(toolbarTitleLabel);
        GetHandle().AddItems(new INamedObject[] { mainLayout });
    }

    /// <summary>
    /// Wires every handler and loads fresh working copies, so it needs the controls that Activate
    /// has already made.
    /// </summary>
    public override void Deactivate()
    {
        // The tree is filled before its SelectionChanged handler is attached below.
        FillAvailableCommands();
        addToolbarButton.AddNameChanged(new EventHandler(AddToolbar));

        deleteToolbarButton.AddNameChanged(delegate (object? a, EventArgs d)
        {
            // Guards the RemoveAt below when there is no toolbar at all.
            if (toolbars.Count == 0)
            {
                return;
            }
            if (AppBootstrap.GetLogger().AskYesNo(ResourceStrings.GetText121(), ResourceStrings.GetText119()) == true)
            {
                int index = toolbarList.GetSelectedIndex();
                toolbars.RemoveAt(index);
                // After a removal, RefreshToolbarList selects the first toolbar rather than a
                // neighbour of the removed one.
                RefreshToolbarList();
                UpdateControls();
            }
        });

        renameToolbarButton.AddNameChanged(delegate (object? a, EventArgs d)
        {
            if (toolbars.Count == 0)
            {
                return;
            }
            int index = toolbarList.GetSelectedIndex();
            // The dialog opens with the current name key. Cancelling it, or confirming an empty
            // name, keeps the old name.
            LabelDialog dialog = new LabelDialog(ResourceStrings.ResourceString313703785(), toolbars[index].NameKey);
            dialog.Update();
            if (!dialog.GetChecked())
            {
                return;
            }
            string name = dialog.GetLabel();
            if (!string.IsNullOrEmpty(name))
            {
                toolbars[index].NameKey = name;
                RefreshToolbarList();
                // RefreshToolbarList moves the selection to index 0, so the renamed toolbar is
                // reselected by its index.
                toolbarList.SetSelectedIndex(index);
                UpdateControls();
            }
        });

        moveToolbarUpButton.AddNameChanged(new EventHandler(MoveToolbarUp));

        moveToolbarDownButton.AddNameChanged(new EventHandler(MoveToolbarDown));

        toolbarList.AddFinished(new EventHandler(OnToolbarSelectionChanged));

        showInMenuCheck.AddSelectionChanged(new EventHandler(OnShowInMenuChanged));

        showInToolbarCheck.AddSelectionChanged(delegate (object? a, EventArgs d)
        {
            // The flag is written straight into the working copy and reaches the settings only in
            // CanActivate.
            toolbars[toolbarList.GetSelectedIndex()].ShowInToolbar = showInToolbarCheck.GetIsSelected();
        });

        availableCommandsTree.SelectionChanged += new EventHandler(OnTreeSelectionChanged);

        addCommandButton.AddNameChanged(new EventHandler(AddCommand));

        removeCommandButton.AddNameChanged(new EventHandler(RemoveCommand));

        moveCommandDownButton.AddNameChanged(new EventHandler(MoveCommandDown));

        moveCommandUpButton.AddNameChanged(new EventHandler(MoveCommandUp));

        commandList.AddFinished(new EventHandler(OnCommandSelectionChanged));

        shortcutTextBox.AddKeyCaptured(new EventHandler(OnShortcutKeyCaptured));

        // The handlers above index into this list, so it is filled before RefreshToolbarList
        // selects an entry. Cloning keeps edits away from the saved settings until CanActivate
        // copies them back.
        toolbars = new List<MiteZa.fsettings.FToolbar>();

        foreach (MiteZa.fsettings.FToolbar item in PrintSession.GetAppSettings().ToolBars)
        {
            toolbars.Add(item.Clone());
        }
        RefreshToolbarList();
    }

    /// <summary>
    /// Builds a two-level tree from the ToolbarCommands groups: one node per group, with that
    /// group's printable commands below it.
    /// </summary>
    private void FillAvailableCommands()
    {
        ObservableCollection<FTreeItem> PObjects = new ObservableCollection<FTreeItem>();
        foreach (ToolbarDefinition shortcutCommand in ToolbarCommands.GetToolbarGroups())
        {
            // A group shown neither in a toolbar nor in a menu is left out, along with all of its
            // commands.
            if (!shortcutCommand.IsShownInToolbar() && !shortcutCommand.IsShownInMenu())
            {
                continue;
            }
            FTreeItem groupItem = new FTreeItem();
            groupItem.FName = Localizer.Localize(shortcutCommand.GetTitle());
            groupItem.FKey = shortcutCommand.GetTitle();
            // Every group node gets this same tag, and AddCommand compares against it to tell
            // groups from commands.
            groupItem.FTag = StringPool.GetString(313610044);
            foreach (DocumentBase command in shortcutCommand.GetSubItems().Where((DocumentBase a) => a.Printable()))
            {
                FTreeItem commandItem = new FTreeItem();
                commandItem.FName = command.GetToolName();
                commandItem.FKey = command.GetTag();
                // Title is the ID that AddCommand copies into CommandsIds and that
                // RefreshCommandList resolves again.
                commandItem.FTag = command.Title();
                SKBitmap icon = command.CreateThumbnail(16);
                // A command with no 16-pixel thumbnail leaves FIcon unset.
                if (icon != null)
                {
                    commandItem.FIcon = icon;
                }
                groupItem.FChildren.Add(commandItem);
            }
            PObjects.Add(groupItem);
        }
        availableCommandsTree.Items = PObjects;
    }

    /// <summary>
    /// Refreshes button and shortcut state for the new command selection, then re-reads both flags
    /// from the selected toolbar.
    /// </summary>
    private void OnCommandSelectionChanged(object? a, EventArgs d)
    {
        UpdateControls();
        showInMenuCheck.SetIsSelected(toolbars[toolbarList.GetSelectedIndex()].ShowInMenu);
        showInToolbarCheck.SetIsSelected(toolbars[toolbarList.GetSelectedIndex()].ShowInToolbar);
    }

    /// <summary>
    /// Reloads the command list for the newly selected toolbar. Rename and delete are shown only
    /// for toolbars marked DeleteAble.
    /// </summary>
    private void OnToolbarSelectionChanged(object? a, EventArgs d)
    {
        RefreshCommandList();
        renameToolbarButton.SetIsVisible(toolbars[toolbarList.GetSelectedIndex()].DeleteAble);
        deleteToolbarButton.SetIsVisible(toolbars[toolbarList.GetSelectedIndex()].DeleteAble);
        UpdateControls();
    }

    private void OnTreeSelectionChanged(object? a, EventArgs d)
    {
        UpdateControls();
    }

    /// <summary>
    /// Saves the working copies to the app settings and returns true when they differ from what was
    /// saved. A toolbar counts as changed when no saved toolbar has its NameKey, or when its
    /// command IDs or shortcuts differ in content or order. The loop stops at the first such
    /// toolbar. ShowInMenu and ShowInToolbar are not compared.
    /// </summary>
    public override bool CanActivate()
    {
        bool flag = false;
        foreach (MiteZa.fsettings.FToolbar item in toolbars)
        {
            MiteZa.fsettings.FToolbar toolbar = item;
            // Toolbars are matched by NameKey, so a renamed toolbar finds no match and counts as
            // changed.
            MiteZa.fsettings.FToolbar saved = PrintSession.GetAppSettings().ToolBars.FirstOrDefault((MiteZa.fsettings.FToolbar a) => a.NameKey.Equals(toolbar.NameKey));
            if (saved != null)
            {
                if (!saved.CommandsIds.SequenceEqual(toolbar.CommandsIds))
                {
                    flag = true;
                    break;
                }
                if (!saved.FShortCuts.SequenceEqual(toolbar.FShortCuts))
                {
                    flag = true;
                    break;
                }
            }
            else
            {
                flag = true;
                break;
            }
        }
        // The saved list is replaced rather than merged, and it is filled with clones so later
        // edits on this page do not reach it.
        PrintSession.GetAppSettings().ToolBars = new List<MiteZa.fsettings.FToolbar>();
        foreach (MiteZa.fsettings.FToolbar item in toolbars)
        {
            PrintSession.GetAppSettings().ToolBars.Add(item.Clone());
        }
        return flag;
    }

    /// <summary>
    /// Rebuilds the list entries from toolbars, showing the localized name and keeping NameKey as
    /// the key. When any toolbars exist, the selection returns to the first one. Callers that want
    /// another entry set it afterwards, as the move, add and rename handlers do.
    /// </summary>
    private void RefreshToolbarList()
    {
        toolbarList.FObjects = (from a in toolbars
                                select new ImageListItem(Localizer.Localize(a.NameKey), a.NameKey)).ToList();
        if (toolbars.Count > 0)
        {
            toolbarList.SetSelectedIndex(0);
        }
    }

    /// <summary>
    /// Rebuilds the command list from the selected toolbar's CommandsIds and skips IDs that
    /// FindCommandByName cannot resolve. A list position therefore need not equal a CommandsIds
    /// index, and handlers look commands up by Title. It also shows the toolbar's title and flags.
    /// </summary>
    private void RefreshCommandList()
    {
        MiteZa.fsettings.FToolbar fToolbar = toolbars[toolbarList.GetSelectedIndex()];
        commandList.Clear();
        foreach (string commandsId in fToolbar.CommandsIds)
        {
            DocumentBase command = ToolbarCommands.FindCommandByName(commandsId);
            if (command != null)
            {
                SKBitmap icon = command.CreateThumbnail(16);
                commandList.AddItem(command, icon, command.GetToolName());
            }
        }
        toolbarTitleLabel.SetTitle(Localizer.Localize(fToolbar.NameKey));
        showInMenuCheck.SetIsSelected(fToolbar.ShowInMenu);
        showInToolbarCheck.SetIsSelected(fToolbar.ShowInToolbar);
    }

    /// <summary>
    /// Recomputes control state from the current selections. It is called after each change that
    /// can alter them.
    /// </summary>
    private void UpdateControls()
    {
        int num = commandList.GetResults().Count;
        addCommandButton.SetIsVisible(availableCommandsTree.SelectedItem != null);
        moveCommandUpButton.SetIsVisible(num > 0);
        moveCommandDownButton.SetIsVisible(num > 0);
        removeCommandButton.SetIsVisible(num > 0);
        // The shortcut editor needs exactly one selected command and a selected toolbar. With no
        // command or several, it is hidden and cleared.
        if (num != 1 || toolbarList.GetSelectedIndex() == -1)
        {
            shortcutTextBox.SetIsVisible(false);
            commandNameLabel.SetTitle(string.Empty);
            shortcutTextBox.SetText(string.Empty);
        }
        else
        {
            DocumentBase command = commandList.GetResults().First();
            MiteZa.fsettings.FToolbar fToolbar = toolbars[toolbarList.GetSelectedIndex()];
            // The command is found by its Title in CommandsIds, and that index is used in the
            // parallel FShortCuts. For example, with IDs [a, b] and shortcuts [s0, s1], selecting
            // b shows s1.
            int index = fToolbar.CommandsIds.IndexOf(command.Title());
            // A missing ID gives -1 and a too-short FShortCuts list has no entry at that index; in
            // both cases the Unknown key is shown.
            if (ListExtensions.HasIndex(fToolbar.FShortCuts, index))
            {
                shortcutTextBox.SetText(toolbars[toolbarList.GetSelectedIndex()].FShortCuts[index]);
            }
            else
            {
                shortcutTextBox.SetText(FKey.Unknown.ToString());
            }
            shortcutTextBox.SetIsVisible(true);
            commandNameLabel.SetTitle(command.GetToolName());
        }
    }

    /// <summary>
    /// Swaps the selected toolbar with the next one and keeps it selected at its new position.
    /// </summary>
    private void MoveToolbarDown(object? a, EventArgs d)
    {
        // Nothing moves for the last toolbar, or when there are fewer than two toolbars.
        if (toolbarList.GetSelectedIndex() == toolbars.Count - 1 || toolbars.Count < 2)
        {
            return;
        }
        int num = toolbarList.GetSelectedIndex();
        MiteZa.fsettings.FToolbar value = toolbars[num];
        toolbars[num] = toolbars[num + 1];
        toolbars[num + 1] = value;
        // RefreshToolbarList resets the selection to the first toolbar, so the moved toolbar is
        // reselected at num + 1 afterwards.
        RefreshToolbarList();
        toolbarList.SetSelectedIndex(num + 1);
        UpdateControls();
    }

    /// <summary>
    /// Mirror of MoveToolbarDown: swaps the selected toolbar with the previous one, and the first
    /// toolbar stays put.
    /// </summary>
    private void MoveToolbarUp(object? a, EventArgs d)
    {
        if (toolbarList.GetSelectedIndex() == 0 || toolbars.Count < 2)
        {
            return;
        }
        int num = toolbarList.GetSelectedIndex();
        MiteZa.fsettings.FToolbar value = toolbars[num];
        toolbars[num] = toolbars[num - 1];
        toolbars[num - 1] = value;
        RefreshToolbarList();
        toolbarList.SetSelectedIndex(num - 1);
        UpdateControls();
    }

    /// <summary>
    /// Asks for a name, preset to the default toolbar name plus a suffix from StringPool, then
    /// appends and selects a new toolbar with that NameKey.
    /// </summary>
    private void AddToolbar(object? a, EventArgs d)
    {
        LabelDialog dialog = new LabelDialog(ResourceStrings.ResourceString313703785(), ResourceStrings.ResourceString055() + StringPool.GetString(313610033));
        dialog.Update();
        if (!dialog.GetChecked())
        {
            return;
        }
        string text = dialog.GetLabel();
        // An empty name, or one already used as a NameKey, only raises a warning and leaves the
        // list unchanged.
        if (string.IsNullOrEmpty(text))
        {
            AppBootstrap.GetLogger().ShowWarning(ResourceStrings.ResourceString313703785());
        }
        else if (toolbars.Select((MiteZa.fsettings.FToolbar a) => a.NameKey).ToList().Contains(text))
        {
            AppBootstrap.GetLogger().ShowWarning(ResourceStrings.ResourceText202());
        }
        else
        {
            toolbars.Add(new MiteZa.fsettings.FToolbar(text));
            RefreshToolbarList();
            toolbarList.SetSelectedIndex(toolbars.Count - 1);
            UpdateControls();
        }
    }

    /// <summary>
    /// Writes the check state into the selected toolbar's working copy.
    /// </summary>
    private void OnShowInMenuChanged(object? a, EventArgs d)
    {
        toolbars[toolbarList.GetSelectedIndex()].ShowInMenu = showInMenuCheck.GetIsSelected();
    }

    /// <summary>
    /// Moves the first selected command one place earlier. Its shortcut moves with it, so
    /// CommandsIds and FShortCuts stay aligned by index.
    /// </summary>
    private void MoveCommandUp(object? a, EventArgs d)
    {
        if (commandList.GetResults().Count > 0)
        {
            string cmd = commandList.GetResults().First().Title();
            int num = toolbars[toolbarList.GetSelectedIndex()].CommandsIds.IndexOf(cmd);
            string newvalue = toolbars[toolbarList.GetSelectedIndex()].FShortCuts[num];
            toolbars[toolbarList.GetSelectedIndex()].CommandsIds.RemoveAt(num);
            toolbars[toolbarList.GetSelectedIndex()].FShortCuts.RemoveAt(num);
            // At index 0, Math.Max gives 0 and the command goes back where it was. From index 2 it
            // is inserted at 1.
            int num2 = Math.Max(num - 1, 0);
            toolbars[toolbarList.GetSelectedIndex()].CommandsIds.Insert(num2, cmd);
            toolbars[toolbarList.GetSelectedIndex()].FShortCuts.Insert(num2, newvalue);
            RefreshCommandList();
            // After the rebuild, the moved command is pointed to by its new index.
            commandList.SetPageIndex(num2);
            UpdateControls();
        }
    }

    /// <summary>
    /// Moves the first selected command one place later, together with its shortcut at the same
    /// index.
    /// </summary>
    private void MoveCommandDown(object? a, EventArgs d)
    {
        if (commandList.GetResults().Count > 0)
        {
            string cmd = commandList.GetResults().First().Title();
            int num = toolbars[toolbarList.GetSelectedIndex()].CommandsIds.IndexOf(cmd);
            string newvalue = toolbars[toolbarList.GetSelectedIndex()].FShortCuts[num];
            toolbars[toolbarList.GetSelectedIndex()].CommandsIds.RemoveAt(num);
            toolbars[toolbarList.GetSelectedIndex()].FShortCuts.RemoveAt(num);
            // Count is taken after the removal, so the last command stays last. With three
            // commands, index 1 becomes Min(2, 2) = 2, and index 2 also becomes Min(3, 2) = 2.
            int num2 = Math.Min(num + 1, toolbars[toolbarList.GetSelectedIndex()].CommandsIds.Count);
            toolbars[toolbarList.GetSelectedIndex()].CommandsIds.Insert(num2, cmd);
            toolbars[toolbarList.GetSelectedIndex()].FShortCuts.Insert(num2, newvalue);
            RefreshCommandList();
            commandList.SetPageIndex(num2);
            UpdateControls();
        }
    }

    /// <summary>
    /// Removes the first selected command and the shortcut at the same index, keeping both lists
    /// aligned.
    /// </summary>
    private void RemoveCommand(object? a, EventArgs d)
    {
        if (commandList.GetResults().Count > 0)
        {
            string cmd = commandList.GetResults().First().Title();
            int num = toolbars[toolbarList.GetSelectedIndex()].CommandsIds.IndexOf(cmd);
            toolbars[toolbarList.GetSelectedIndex()].CommandsIds.RemoveAt(num);
            toolbars[toolbarList.GetSelectedIndex()].FShortCuts.RemoveAt(num);
            RefreshCommandList();
            UpdateControls();
        }
    }

    /// <summary>
    /// Appends the command selected in the tree to the selected toolbar. Its shortcut is the
    /// display string of the command's own Key.
    /// </summary>
    private void AddCommand(object? a, EventArgs d)
    {
        if (availableCommandsTree.SelectedItem == null)
        {
            return;
        }
        string text = availableCommandsTree.SelectedItem.FTag.ToString();
        // Group nodes carry the marker tag and are refused, as is any command the toolbar already
        // holds.
        if (!text.Equals(StringPool.GetString(313610044)) && !toolbars[toolbarList.GetSelectedIndex()].CommandsIds.Contains(text))
        {
            toolbars[toolbarList.GetSelectedIndex()].CommandsIds.Add(text);
            DocumentBase command = ToolbarCommands.FindCommandByName(text);
            if (command != null)
            {
                // A shortcut is added only when the ID resolves to a command.
                toolbars[toolbarList.GetSelectedIndex()].FShortCuts.Add(KeyExtensions.ToDisplayString(command.Key()));
            }
            RefreshCommandList();
            UpdateControls();
        }
    }

    /// <summary>
    /// Assigns a captured key combination to the selected command. The key arrives as the sender,
    /// cast to FKey. Its low 16 bits hold the key code, and the bits above them must be non-zero.
    /// </summary>
    private void OnShortcutKeyCaptured(object? a, EventArgs d)
    {
        FKey fKey = (FKey)a;
        try
        {
            // For example, 0x00010041 splits into key code 0x41 and upper bits 0x10000, so it is
            // accepted.
            FKey keyCode = (FKey)((int)fKey & 0xFFFF);
            // A combination with nothing above the low 16 bits is refused with a message.
            if (((int)fKey & ~0xFFFF) <= 0)
            {
                AppBootstrap.GetLogger().ShowMessage(ResourceStrings.LocalizedString0442());
                return;
            }
            // Upper bits without a key code are ignored without a message.
            if (keyCode == 0)
            {
                return;
            }
            shortcutTextBox.SetText(KeyExtensions.ToDisplayString(fKey));
            // Shortcuts are kept unique across all toolbars. Any entry with the same display
            // string is reset to Unknown, and a message names the command that lost it when that
            // command resolves. This includes the selected command itself, which then gets the key
            // again below.
            foreach (MiteZa.fsettings.FToolbar fToolbar in toolbars)
            {
                for (int num = 0; num < fToolbar.FShortCuts.Count; num++)
                {
                    if (fToolbar.FShortCuts[num].Equals(KeyExtensions.ToDisplayString(fKey)))
                    {
                        fToolbar.FShortCuts[num] = KeyExtensions.ToDisplayString(FKey.Unknown);
                        DocumentBase command = ToolbarCommands.FindCommandByName(fToolbar.CommandsIds[num]);
                        if (command != null)
                        {
                            AppBootstrap.GetLogger().ShowMessage(ResourceStrings.ResourceString184() + StringPool.GetString(313760777) + command.GetToolName());
                        }
                    }
                }
            }
            DocumentBase selected = commandList.GetResults().First();
            // The selected command's index is found again by Title, so the shortcut lands in the
            // matching FShortCuts slot.
            int num2 = toolbars[toolbarList.GetSelectedIndex()].CommandsIds.IndexOf(selected.Title());
            toolbars[toolbarList.GetSelectedIndex()].FShortCuts[num2] = KeyExtensions.ToDisplayString(fKey);
        }
        catch (Exception ex)
        {
            // Any failure is shown to the user, written to the console and then rethrown.
            AppBootstrap.GetLogger().ShowError(ResourceStrings.GetString086() + Environment.NewLine + Environment.NewLine + ResourceStrings.ResourceString216() + StringPool.GetString(313760777) + ex.Message);
            Console.WriteLine(ex);
            throw;
        }
    }

    /// <summary>
    /// Only refreshes the page handle; the working toolbars are not reloaded.
    /// </summary>
    public override void Reset()
    {
        GetHandle().Refresh();
    }
}
