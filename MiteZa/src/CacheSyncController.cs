/*
 * Shows a settings tree beside a detail area. Picking a node in the tree, or publishing its key as
 * a TextPayload on the message bus, puts that item's handle into detailSeries and marks the item
 * checked. The machines group's children are rebuilt from the app settings' machine list at start
 * and on each MachinesChangedMessage, and the displayed tree node is then patched to match. The
 * primary action, or a name change in the file entry, saves the settings and triggers a full
 * refresh. Dispose must run to drop the three bus subscriptions and reset every item.
 */
using MiteZa.fsettings;
using FTreeListObjects;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Image = System.Drawing.Image;

#pragma warning disable IDE1006

internal sealed class CacheSyncController : ControlPanelBase
{
    /// <summary>
    /// Top level of the settings model; GetAllItems and GetCheckedItems walk it down two more
    /// levels.
    /// </summary>
    private List<TreeItemBase> rootItems;

    private GridLayout mainLayout;

    private GridLayout detailLayout;

    private IFileEntry fileEntry;

    private TreeControl tree;

    private StatusLabel statusLabel;

    private IPanelHost panelHost;

    private ChartSeries detailSeries;

    /// <summary>
    /// Displayed tree node for the machines group, or null when no top-level or second-level node
    /// has that key; OnMachinesChanged then does nothing.
    /// </summary>
    private FTreeItem machinesNode;

    private static int panelWidth = 700;

    /// <summary>
    /// Static, so shared by all instances; besides the panel height it also sizes panelHost.
    /// </summary>
    private static int panelHeight = 1000;

    /// <summary>
    /// The pages form the tree; the printers group is filled from the printer list first. The
    /// item whose key is selectKey (a printer's key, say) is shown at once, with tabName handed to
    /// it; without one the first page is shown.
    /// </summary>
    public CacheSyncController(IPanelView view, List<TreeItemBase> pages, string selectKey, string tabName) : base(view, ToolbarCommands.Configuration.GetToolName(), true, true, false)
    {
        rootItems = pages;
        mainLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        detailLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        fileEntry = AppBootstrap.ViewRegistry.CreateFileEntry(null, string.Empty, ToolbarCommands.Save.CreateThumbnail(null), ToolbarCommands.Save.GetToolName());
        tree = AppBootstrap.ViewRegistry.CreateNullItem();
        statusLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
        panelHost = AppBootstrap.ViewRegistry.CreateListBoxItem(panelHeight);
        detailSeries = AppBootstrap.ViewRegistry.CreateLayoutItem();
        // Runs before the tree items are built so the machines group already holds its per-machine
        // children when ToTreeItem copies it.
        RefreshMachineItems();
        tree.Items = new System.Collections.ObjectModel.ObservableCollection<FTreeItem>(rootItems.Select((TreeItemBase item) => item.ToTreeItem()));
        // The printers group may sit at the top or one level down.
        string machinesKey = StringPool.GetString(313760790);
        machinesNode = tree.Items.Concat(tree.Items.SelectMany((FTreeItem node) => node.FChildren)).FirstOrDefault((FTreeItem node) => node.FKey == machinesKey);
        InitializeCharts(true);
        baseControl.SetWidth(panelWidth);
        baseControl.SetHeight(panelHeight);
        // Header row: the status label gets 80 percent and the file entry 20; the next two rows
        // hold the selected item's control and the list host.
        detailLayout.AddColumns(new float[] { 80f, 20f });
        detailLayout.AddRow(new object[] { statusLabel, fileEntry });
        detailLayout.AddRow(new object[] { detailSeries });
        detailLayout.AddRow(new object[] { panelHost });
        // The tree takes the first 30 percent column and the whole detail layout the other 70.
        mainLayout.AddColumns(new float[] { 30f, 70f });
        mainLayout.AddRow(new object[] { tree, detailLayout });
        baseControl.AddItems(new INamedObject[] { mainLayout, chart });
        tree.SelectionChanged += OnTreeSelectionChanged;
        fileEntry.AddNameChanged(new EventHandler(OnRefreshRequested));
        // Each of these bus subscriptions is matched by an Unsubscribe in Dispose; without that
        // the bus would keep calling into this panel after it is gone.
        MessageBus.GetInstance().Subscribe<TextPayload>(OnTextPayload);
        MessageBus.GetInstance().Subscribe<MachinesChangedMessage>(OnMachinesChanged);
        MessageBus.GetInstance().Subscribe<TextTag>(OnTextTagRemoved);
        // A null or empty selectKey, or one that matches no item on the three levels, falls back
        // to the first root item; with no roots at all SelectItem receives null and does nothing.
        TreeItemBase first = string.IsNullOrEmpty(selectKey) ? null : GetAllItems().FirstOrDefault((TreeItemBase candidate) => candidate.GetKey().Equals(selectKey));
        SelectItem(first ?? rootItems.FirstOrDefault(), tabName);
    }

    /// <summary>
    /// Keeps checked items from roots, children and grandchildren, parents before their children;
    /// deeper levels are not visited. SelectItem sets the flag when an item is first shown, so
    /// every page shown in this panel is included.
    /// </summary>
    private List<TreeItemBase> GetCheckedItems()
	{	
        List<TreeItemBase> list = new List<TreeItemBase>();

        foreach (TreeItemBase item in rootItems)
        {
            TreeItemBase rootItem = item;
            if (rootItem.GetChecked())
            {
                list.Add(rootItem);
            }

            foreach (TreeItemBase childItem in rootItem.GetChildren())
            {
                TreeItemBase child = childItem;
                if (child.GetChecked())
                {
                    list.Add(child);
                }

                foreach (TreeItemBase grandChildItem in child.GetChildren())
                {
                    TreeItemBase grandChild = grandChildItem;
                    if (grandChild.GetChecked())
                    {
                        list.Add(grandChild);
                    }
                }
            }
        }
        return list;
    }

    /// <summary>
    /// Same three-level walk without the filter, a parent always listed before its children, so key
    /// lookups that take the first match prefer the shallower item.
    /// </summary>
    private List<TreeItemBase> GetAllItems()
    {
        List<TreeItemBase> list = new List<TreeItemBase>();

        foreach (TreeItemBase item in rootItems)
        {
            TreeItemBase rootItem = item;
            list.Add(rootItem);
            foreach (TreeItemBase childItem in rootItem.GetChildren())
            {
                TreeItemBase child = childItem;
                list.Add(child);

                foreach (TreeItemBase grandChildItem in child.GetChildren())
                {
                    TreeItemBase grandChild = grandChildItem;
                    list.Add(grandChild);
                }
            }
        }
        return list;
    }

    private void OnTextTagRemoved(TextTag tag)
    {
        RemoveItem(tag.Label);
    }

    /// <summary>
    /// Rebuilds the machines group's children from the settings' machine list; returns quietly when
    /// no top-level item has the group key.
    /// </summary>
    private void RefreshMachineItems()
    {
        TreeItemBase machinesItem = rootItems.FirstOrDefault((TreeItemBase candidate) => candidate.GetKey().Equals(StringPool.GetString(313760790)));
        if (machinesItem == null)
        {
            return;
        }

        List<TreeItemBase> machineItems = new List<TreeItemBase>();

        // Sorting by Name fixes the child order, so machine A is placed before machine B whatever
        // their order in settings.
        foreach (Machine item in PrintSession.GetAppSettings().Machines2.OrderBy((Machine m) => m.Name))
        {
            Machine machine = item;
            TreeItemBase machineItem = machinesItem.GetChildren().FirstOrDefault((TreeItemBase child) =>
            {
                // A child matches when its key is the fixed prefix plus the machine Id; the
                // existing panel object is reused, so it stays the same instance across refreshes.
                return child.GetKey().Equals(StringPool.GetString(313604185) + machine.Id.ToString());
            });
            if (machineItem == null)
            {
                machineItem = new MachineSettingsPanel(machine);
            }

            machineItem.SetText(machine.Name);
            machineItem.SetIcon(MachineHelpers.RenderMachineThumbnail(machine, 16, false, false));
            machineItems.Add(machineItem);
        }

        // The new list holds only machines present in settings, so a child whose machine has gone
        // is not carried over.
        machinesItem.SetChildren(machineItems);
    }

    /// <summary>
    /// Brings the displayed machines node in line with the model without rebuilding the whole tree:
    /// names and icons are updated in place, stale nodes removed and new ones added.
    /// </summary>
    private void OnMachinesChanged(MachinesChangedMessage message)
    {
        if (machinesNode == null)
        {
            return;
        }

        RefreshMachineItems();
        List<FTreeItem> list = new List<FTreeItem>();

        TreeItemBase machinesItem = rootItems.FirstOrDefault((TreeItemBase candidate) => candidate.GetKey().Equals(StringPool.GetString(313760790)));
        if (machinesItem == null)
        {
            return;
        }

        // Tree children with no model child of the same key are only collected here and removed
        // after the loop, so FChildren is not changed while the foreach walks it.
        foreach (FTreeItem item in machinesNode.FChildren)
        {
            FTreeItem treeItem = item;
            TreeItemBase machineItem = machinesItem.GetChildren().FirstOrDefault((TreeItemBase child) => child.GetKey().Equals(treeItem.FKey));
            if (machineItem == null)
            {
                list.Add(treeItem);
                continue;
            }

            treeItem.FName = machineItem.GetText();
            treeItem.FIcon = machineItem.GetIcon();
        }

        foreach (FTreeItem item2 in list)
        {
            machinesNode.FChildren.Remove(item2);
        }

        // New machines are appended at the end of the node, so they do not take their sorted place
        // until the tree is built again.
        foreach (TreeItemBase child in machinesItem.GetChildren())
        {
            TreeItemBase machineItem = child;
            if (machinesNode.FChildren.FirstOrDefault((FTreeItem c) => c.FKey == machineItem.GetKey()) == null)
            {
                machinesNode.FChildren.Add(machineItem.ToTreeItem());
            }
        }

        tree.UpdateItem(machinesNode);
    }

    /// <summary>
    /// Lets other code open a page by publishing its key; an unknown key leaves the current page
    /// shown.
    /// </summary>
    private void OnTextPayload(TextPayload payload)
    {
        SelectItem(payload.Text);
    }

    private void OnTreeSelectionChanged(object sender, EventArgs e)
    {
        SelectItem(tree.SelectedItem.FKey);
    }

    /// <summary>
    /// The primary action and a name change in the file entry both lead to the same save and
    /// refresh.
    /// </summary>
    protected override void OnPrimaryChanged(object? sender, EventArgs e)
    {
        ApplySettings();
    }

    protected void OnRefreshRequested(object sender, EventArgs e)
    {
        ApplySettings();
    }

    /// <summary>
    /// Refreshes the main view and broadcasts RefreshEvent without saving settings or clearing
    /// caches.
    /// </summary>
    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
        AppBootstrap.GetMainForm().RefreshView();
        MessageBus.GetInstance().Publish(new RefreshEvent());
    }

    /// <summary>
    /// Shows one notice if any item shown so far can activate, then always saves, clears slice
    /// caches, recounts models and refreshes, whether or not the notice appeared.
    /// </summary>
    private void ApplySettings()
    {
        bool flag = false;
        foreach (TreeItemBase item in GetCheckedItems())
        {
            if (item.CanActivate())
            {
                flag = true;
            }
        }

        if (flag)
        {
            AppBootstrap.GetLogger().ShowMessage(ResourceStrings.GetText251(), ResourceStrings.ResourceString313702367());
        }

        SettingsManager.SaveSettings(PrintSession.GetAppSettings(), string.Empty);
        PrintSession.ClearSliceCaches();
        PrintSession.UpdateModelCounts();
        AppBootstrap.GetMainForm().RefreshView();
        MessageBus.GetInstance().Publish(new RefreshEvent());
    }

    /// <summary>
    /// Looks the key up across the three levels; the first match wins and a miss changes nothing.
    /// </summary>
    private void SelectItem(string key)
    {
        TreeItemBase found = GetAllItems().FirstOrDefault((TreeItemBase candidate) => candidate.GetKey().Equals(key));
        if (found != null)
        {
            SelectItem(found, null);
        }
    }

    private void SelectItem(TreeItemBase item, string text)
    {
        if (item == null)
        {
            return;
        }

        // An advanced machine panel for a machine other than the selected one is ignored, so the
        // status text and detail area keep the previous page.
        if (item is MachineSettingsPanel panel && panel.ShowAdvancedOptions && !panel.IsSelectedMachine())
        {
            return;
        }

        statusLabel.SetText(item.GetText());
        // Both hosts are emptied first so only the new item's control is shown.
        detailSeries.ClearAllControls();
        panelHost.ClearItems();
        // On first display the item is activated, deactivated and marked checked; after that this
        // block is skipped, and ApplySettings counts the item among the checked ones.
        if (!item.GetChecked())
        {
            item.Activate();
            item.Deactivate();
            item.SetChecked(true);
        }

        detailSeries.AddControl(item.GetHandle());
        // Text is the tabName passed to the constructor for the first selection and null for every
        // later one.
        item.OnTextChanged(text);
        item.OnSelected();
    }

    /// <summary>
    /// Looks only at direct children of the roots and removes a child only when exactly one child
    /// of that root has the key; no match or duplicate keys leave that root alone, and the search
    /// stops after the first removal.
    /// </summary>
    private void RemoveItem(string key)
    {
        foreach (TreeItemBase item in rootItems)
        {
            if (item.GetChildren().Count((TreeItemBase c) => c.GetKey().Equals(key)) == 1)
            {
                item.GetChildren().Remove(item.GetChildren().FirstOrDefault((TreeItemBase c) => c.GetKey().Equals(key)));
                break;
            }
        }
    }

    public override void Dispose()
    {
        MessageBus.GetInstance().Unsubscribe<TextPayload>(OnTextPayload);
        MessageBus.GetInstance().Unsubscribe<MachinesChangedMessage>(OnMachinesChanged);
        MessageBus.GetInstance().Unsubscribe<TextTag>(OnTextTagRemoved);
        // Every item on the three levels is reset before the base control is disposed.
        foreach (TreeItemBase item in GetAllItems())
        {
            item.Reset();
        }

        base.Dispose();
    }
}
