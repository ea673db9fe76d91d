/*
 * A WinForms TreeView that shows a list of FTreeItem objects as a tree up to three levels deep and
 * keeps that list and the displayed nodes in step. Each node's Name is its item's FKey and its Tag
 * is the item, so lookups by key work on both sides. The Items setter rebuilds the whole tree,
 * while AddItem, UpdateItem, RemoveItem and the Move methods change the item lists and the nodes
 * one step at a time. Selection and double-click events are passed on as SelectionChanged and
 * DoubleClicked. The INamedObject getters and setters map onto control properties such as Height,
 * Width, Location and Visible.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FTreeListObjects;

public sealed class FolderTreeView : TreeView, TreeControl, INamedObject
{
    #region Fields

    /// <summary>
    /// Root-level items. AddItem, RemoveItem and the Move methods change this collection as well as
    /// the nodes, and the Items setter replaces it.
    /// </summary>
    private ObservableCollection<FTreeItem> items = new ObservableCollection<FTreeItem>();
    /// <summary>
    /// Holds the default icon plus one image per item that has an FIcon. Images are looked up by
    /// string key from each node's ImageKey.
    /// </summary>
    private ImageList imageList;
    private String note;
    private int stateCode;
    private int kind;

    #endregion

    #region Constructors

    /// <summary>
    /// Each instance gets a fresh GUID as its Name and starts with state code 1.
    /// </summary>
    public FolderTreeView()
    {
        SetName(Guid.NewGuid().ToString());

        SetStateCode(1);

        AutoSize = true;
        SetAutoSizeMode(AutoSizeMode.GrowAndShrink);
        DoubleBuffered = true;
        AfterSelect += DoMouseClickEvent;
        DoubleClick += DoSelectEvent;
        // LineColor must be set before CreateDefaultIcon runs, because the icon is drawn with it.
        LineColor = SystemColors.GrayText;
        ShowNodeToolTips = true;
        Dock = DockStyle.Fill;


        imageList = new ImageList();
        // Registers the default icon under the key that nodes without an FIcon use.
        imageList.Images.Add(StringPool.GetString(313526136), CreateDefaultIcon());
        ImageList = imageList;
    }

    #endregion

    #region new

    private static int iconSize = 16;

    /// <summary>
    /// Draws a 16x16 transparent bitmap with a one-pixel dotted line across the middle, at y = 16 /
    /// 2 = 8, from x = 1 to 16.
    /// </summary>
    private Bitmap CreateDefaultIcon()
    {
        var bitmap = new Bitmap(iconSize, iconSize);
        using (var graphics = Graphics.FromImage(bitmap))
        {
            using (var pen = new Pen(LineColor, 1f))
            {
                pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                graphics.DrawLine(pen, 1, iconSize / 2, iconSize, iconSize / 2);
            }
        }
        return bitmap;
    }

    #endregion

    public event EventHandler SelectionChanged;

    public event EventHandler DoubleClicked;

    public ObservableCollection<FTreeItem> Items
    {
        get
        {
            return items;
        }
        set
        {
            // Every assignment rebuilds the whole tree.
            Nodes.Clear();
            items = value;
            foreach (var parentItem in value)
            {
                var parents = AddNode(parentItem, null);

                if (parents == null)
                    continue;

                foreach (var node2 in parentItem.FChildren)
                {
                    var nodes2 = AddNode(node2, parents);
                    if (nodes2 == null)
                        continue;
                    foreach (var node3 in node2.FChildren)
                    {
                        AddNode(node3, nodes2);
                    }
                }
            }
            ExpandAll();
        }
    }

    public FTreeItem SelectedItem
    {
        get
        {
            // Returns the Tag of the selected node, which AddNode always sets to its FTreeItem.
            var selectedNode = SelectedNode;

            if (selectedNode == null)
                return null;

            return (FTreeItem)selectedNode.Tag;
        }
        set
        {
            // Searches every level for nodes whose Name equals the key. The value must be
            // non-null, and selection changes only when exactly one node matches, so an unknown or
            // duplicated key leaves the selection as it was.
            var res = Nodes.Find(value.FKey, true);
            if (res.Length == 1)
            {
                if (SelectedNode != res[0])
                {
                    SelectedNode = res[0];
                }
            }
        }
    }

    /// <summary>
    /// Forwards AfterSelect as SelectionChanged, passing the tree as sender and empty event
    /// arguments.
    /// </summary>
    private void DoMouseClickEvent(object sender, System.Windows.Forms.TreeViewEventArgs e)
    { var handler = SelectionChanged; if (handler == null) return; handler(sender, EventArgs.Empty); }
    private void DoSelectEvent(object sender, System.EventArgs e)
    { var handler = DoubleClicked; if (handler == null) return; handler(sender, EventArgs.Empty); }

    /// <summary>
    /// Creates a node for one item and appends it to the parent's Nodes, or to the root when parent
    /// is null. Only that one node is added, not nodes for the item's children. Returns null,
    /// adding nothing, when the item's key is listed in UiTheme.extraItems.
    /// </summary>
    private TreeNode AddNode(FTreeItem item, TreeNode parent)
    {
        if (UiTheme.extraItems.Contains(item.FKey))
        {
            return null;
        }

        var treeNode = new TreeNode(item.FName);
        treeNode.Tag = item;
        treeNode.ImageKey = StringPool.GetString(313526136);
        treeNode.Name = item.FKey;

        if (item.FIcon != null)
        {
            // An item with an icon gets its image stored under a new GUID key, so each call adds a
            // separate image to the list.
            var key = Guid.NewGuid().ToString();

            if (!imageList.Images.ContainsKey(key))
                imageList.Images.Add(key, BitmapExtensions.SkBitmapToBitmap(item.FIcon));

            treeNode.ImageKey = key;
            treeNode.SelectedImageKey = key;
        }
        else
        {
            treeNode.ImageKey = StringPool.GetString(313526136);
            treeNode.SelectedImageKey = StringPool.GetString(313526136);
        }

        if (parent == null)
            Nodes.Add(treeNode);
        else
            parent.Nodes.Add(treeNode);

        return treeNode;
    }

    /// <summary>
    /// Refreshes an existing node from its item, then syncs that node's direct children to the
    /// item's FChildren: matching child nodes are updated, missing ones added, and extra ones
    /// removed. Grandchildren are not synced. Does nothing if no node has the item's key.
    /// </summary>
    public void UpdateItem(FTreeItem parentItem)
    {
        var node = FindNode(parentItem);
        if (node == null)
            return;

        node.Text = parentItem.FName;

        if (parentItem.FIcon != null)
        {
            // Here the image key is the item's FKey, so any earlier image under that key is
            // removed first and replaced.
            if (imageList.Images.ContainsKey(parentItem.FKey))
                imageList.Images.RemoveByKey(parentItem.FKey);

            imageList.Images.Add(parentItem.FKey, BitmapExtensions.SkBitmapToBitmap(parentItem.FIcon));
            node.ImageKey = parentItem.FKey;
            node.SelectedImageKey = parentItem.FKey;
        }
        else
        {
            node.ImageKey = StringPool.GetString(313526136);
            node.SelectedImageKey = StringPool.GetString(313526136);
        }

        foreach (var node2 in parentItem.FChildren)
        {
            var isItemExist = false;

            // Child nodes are matched to child items by Name equal to FKey.
            foreach (TreeNode node3 in node.Nodes)
            {
                if (!node3.Name.Equals(node2.FKey)) continue;
                    
                isItemExist = true;
                node3.Text = node2.FName;

                if (node2.FIcon == null)
                {
                    node3.ImageKey = StringPool.GetString(313526136);
                    node3.SelectedImageKey = StringPool.GetString(313526136);
                    continue;
                }

                // If replacing a child's image throws, the exception is caught and the child node
                // keeps whatever image key it had.
                try
                {
                    if (imageList.Images.ContainsKey(node2.FKey))
                        imageList.Images.RemoveByKey(node2.FKey);

                    imageList.Images.Add(node2.FKey, BitmapExtensions.SkBitmapToBitmap(node2.FIcon));
                    node3.ImageKey = node2.FKey;
                    node3.SelectedImageKey = node2.FKey;
                }
                catch (Exception)
                {
                    
                }
            }
            if (isItemExist) continue;
            // A child with no matching node gets a new node through AddNode, which may skip it
            // because of UiTheme.extraItems.
            AddNode(node2, node);
            
        }

        {
            // Stale children are gathered first and removed afterwards, so node.Nodes is not
            // changed while it is being enumerated.
            var list = new List<TreeNode>();
            foreach (TreeNode childNode in node.Nodes)
            {
                if (parentItem.FChildren.FirstOrDefault(item => item.FKey == childNode.Name) == null)
                {
                    list.Add(childNode);
                }
            }
            foreach (var childNodeToRemove in list)
            {
                childNodeToRemove.Remove();
            }
            GC.Collect();
        }
    }

    /// <summary>
    /// A null parentItem adds at root level. If parentItem is given but not found in the tree,
    /// the item is added to parentItem's children only, without a node.
    /// </summary>
    public void AddItem(FTreeItem item, FTreeItem parentItem)
    {
        // The node is added before the data. When a parent node is found, the child goes into the
        // FChildren of that node's Tag, which is the item with the same key and not necessarily
        // the parentItem instance.
        TreeNode parent = null;
        if(parentItem != null)
        {
            parent = FindNode(parentItem);
            if (parent == null)
            {
                parentItem.FChildren.Add(item);
                return;
            }
        }
        AddNode(item, parent);

        if (parentItem == null)
            items.Add(item);
        else
            ((FTreeItem)parent.Tag).FChildren.Add(item);
    }

    /// <summary>
    /// Removes the node with the item's key from the root or from the first or second level. It
    /// then removes the item from the root list, or else from the first level list or second level
    /// list that holds it. Returns early without changing data if no node has the key.
    /// </summary>
    public void RemoveItem(FTreeItem item)
    {
        var parentNode = FindNode(item);

        if (parentNode == null)
            return;

        Nodes.Remove(parentNode);

        foreach (TreeNode node in Nodes)
        {
            node.Nodes.Remove(parentNode);

            foreach (TreeNode childnode in node.Nodes)
                childnode.Nodes.Remove(parentNode);
        }

        if (!items.Remove(item))
        {
            foreach (var node in items)
            {
                if (node.FChildren.Remove(item))
                    return;

                foreach (var childItem in node.FChildren)
                {
                    if (childItem.FChildren.Remove(item))
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Depth-first search by FKey over the first three levels, returning the first node whose Name
    /// matches, or null.
    /// </summary>
    private TreeNode FindNode(FTreeItem nn)
    {
        foreach (TreeNode node in Nodes)
        {
            if (node.Name.Equals(nn.FKey))
            {
                return node;
            }
            else
            {
                foreach (TreeNode node2 in node.Nodes)
                {
                    if (node2.Name.Equals(nn.FKey))
                        return node2;

                    foreach (TreeNode node3 in node2.Nodes)
                    {
                        if (node3.Name.Equals(nn.FKey))
                            return node3;
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Moves the item one place earlier in the data, at root level or in a root item's FChildren,
    /// then does the same for its node. Index 0 stays at 0 because of Math.Max(index - 1, 0). Items
    /// deeper than the first child level do not move.
    /// </summary>
    public void MoveItemUp(FTreeItem item)
    {
        FTreeItem parent = null;

        // check in root level
        var index = items.IndexOf(item);
        if (index != -1)
        {
            // Removes and reinserts the item at its new index.
            items.RemoveAt(index);
            var newIndex = Math.Max(index - 1, 0);
            items.Insert(newIndex, item);
        }
        else
        {
            // check in one lvl down
            foreach (var levelOneItem in items)
            {
                parent = levelOneItem;
                index = parent.FChildren.IndexOf(item);
                if (index == -1)
                    continue;

                parent.FChildren.RemoveAt(index);
                var newIndex = Math.Max(index - 1, 0);
                parent.FChildren.Insert(newIndex, item);
            }
        }

        // The node is looked up again by key, and its move is done separately from the data move.
        var node = FindNode(item);
        if (node == null)
            return;

        // check in root level
        index = Nodes.IndexOf(node);
        if (index != -1)
        {
            Nodes.RemoveAt(index);
            var newIndex = Math.Max(index - 1, 0);
            Nodes.Insert(newIndex, node);
        }
        else
        {
            foreach (TreeNode lvlOneNode in Nodes)
            {
                index = lvlOneNode.Nodes.IndexOf(node);
                if (index != -1)
                {
                    lvlOneNode.Nodes.RemoveAt(index);
                    var newIndex = Math.Max(index - 1, 0);
                    lvlOneNode.Nodes.Insert(newIndex, node);
                }
            }
        }
    }

    /// <summary>
    /// Moves the item one place later. Because RemoveAt shrinks the list first, the last element
    /// stays put: for index 2 in a list of 3, Count becomes 2 and Math.Min(3, 2) = 2 puts it back
    /// at the end.
    /// </summary>
    public void MoveItemDown(FTreeItem item)
    {
        FTreeItem parent = null;

        // check in root level
        var index = items.IndexOf(item);
        if (index != -1)
        {
            items.RemoveAt(index);
            var newIndex = Math.Min(index + 1, items.Count);
            items.Insert(newIndex, item);
        }
        else
        {
            // check in one lvl down
            foreach (var levelOneItem in items)
            {
                parent = levelOneItem;
                index = parent.FChildren.IndexOf(item);

                if (index == -1)
                    continue;

                parent.FChildren.RemoveAt(index);
                var newIndex = Math.Min(index + 1, parent.FChildren.Count);
                parent.FChildren.Insert(newIndex, item);
            }
        }

        var node = FindNode(item);
        if (node == null)
            return;

        // check in root level
        index = Nodes.IndexOf(node);
        if (index != -1)
        {
            Nodes.RemoveAt(index);
            // Uses the same clamp on the node collection after the removal.
            var newIndex = Math.Min(index + 1, Nodes.Count);
            Nodes.Insert(newIndex, node);
        }
        else
        {
            foreach (TreeNode lvlOneNode in Nodes)
            {
                index = lvlOneNode.Nodes.IndexOf(node);
                if (index != -1)
                {
                    lvlOneNode.Nodes.RemoveAt(index);
                    var newIndex = Math.Min(index + 1, lvlOneNode.Nodes.Count);
                    lvlOneNode.Nodes.Insert(newIndex, node);
                }
            }
        }
    }

    /// <summary>
    /// Only calls the base Dispose. Images added to imageList are not disposed here.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
    }

    public string GetName()
    {
        return Name;
    }

    public void SetName(string value)
    {
        Name = value;
    }

    public string GetNote()
    {
        return note;
    }

    public void SetNote(string value)
    {
        note = value;
    }

    /// <summary>
    /// The "visible" state maps to Enabled, not Visible.
    /// </summary>
    public bool GetIsVisible()
    {
        return Enabled;
    }

    public void SetIsVisible(bool value)
    {
        Enabled = value;
    }

    /// <summary>
    /// Order is stored in the control's Height.
    /// </summary>
    public int GetOrder()
    {
        return Height;
    }

    public void SetOrder(int value)
    {
        Height = value;
    }

    /// <summary>
    /// Depth is stored in the control's Width.
    /// </summary>
    public int GetDepth()
    {
        return Width;
    }

    public void SetDepth(int value)
    {

        Width = value;
    }

    /// <summary>
    /// The locked state maps to the control's Visible property.
    /// </summary>
    public bool GetIsLocked()
    {

        return Visible;
    }

    public void SetIsLocked(bool value)
    {

        Visible = value;
    }

    /// <summary>
    /// ParentId is stored in Location.Y and GroupId in Location.X. Each setter keeps the other
    /// coordinate unchanged.
    /// </summary>
    public int GetParentId()
    {

        return Location.Y;
    }

    public void SetParentId(int value)
    {

        var val = Location;
        Location = new Point(val.X, value);
    }

    public int GetGroupId()
    {

        return Location.X;
    }

    public void SetGroupId(int value)
    {

        var val = value;
        var val2 = Location;
        Location = new Point(val, val2.Y);
    }

    /// <summary>
    /// Set to 1 in the constructor and otherwise only changed through SetStateCode.
    /// </summary>
    public int GetStateCode()
    {
        return stateCode;
    }

    public void SetStateCode(int value)
    {
        stateCode = value;
    }

    /// <summary>
    /// The control's own Tag, separate from the node Tags that hold FTreeItems.
    /// </summary>
    public object GetTag()
    {
        return Tag;
    }

    public void SetTag(object value)
    {
        Tag = value;
    }

    public int GetKind()
    {
        return kind;
    }

    public void SetKind(int value)
    {
        kind = value;
    }
}
