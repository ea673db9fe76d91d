/*
 * Shows a collection of FTreeItem objects as WinForms tree nodes, up to three levels deep. Each
 * node carries its item in Tag and the item's FKey as its node Name. The Items setter rebuilds
 * every node from scratch. AddItem, UpdateItem, RemoveItem and the move methods change both the
 * node tree and the item collections so the two stay in step. FindNode links the two sides by
 * matching item keys to node names, and AddNode is where new nodes and their icons are made.
 * Selection and double-click events of the base control are passed on as SelectionChanged and
 * DoubleClicked.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using FTreeListObjects;

public sealed class FTreeView : TreeView, TreeControl, INamedObject
{
    /// <summary>
    /// Holds the top-level items, and deeper levels are reached through each item's FChildren.
    /// </summary>
    ObservableCollection<FTreeItem> items = new();
    /// <summary>
    /// One image list is shared by every node. The fallback icon is stored under a fixed key, and
    /// item icons are stored under per-node or per-item keys.
    /// </summary>
    ImageList imageList;

    string note;
    int stateCode;
    int kind;
    static int iconSize = 16;

    public FTreeView()
    {
        // Each instance gets a fresh GUID as its Name, so two trees start with different names.
        SetName(Guid.NewGuid().ToString());
        SetStateCode(1);
        AutoSize = true;
        SetAutoSizeMode(AutoSizeMode.GrowAndShrink);
        DoubleBuffered = true;
        AfterSelect += HandleAfterSelect;
        DoubleClick += HandleDoubleClick;
        LineColor = SystemColors.GrayText;
        ShowNodeToolTips = true;
        imageList = new ImageList();
        // Registers the fallback icon before ImageList is assigned, so nodes without their own
        // icon can point at this key at once.
        imageList.Images.Add(StringPool.GetString(313526136), CreateDefaultIcon());
        ImageList = imageList;
        Dock = DockStyle.Fill;
    }

    Bitmap CreateDefaultIcon()
    {
        var bitmap = new Bitmap(iconSize, iconSize);
        using (var graphics = Graphics.FromImage(bitmap))
        using (var pen = new Pen(LineColor, 1))
        {
            pen.DashStyle = DashStyle.Dot;
            // With iconSize 16 this draws a dotted line at y = 8 from x = 1 to the right edge, in
            // the tree's line colour.
            graphics.DrawLine(pen, 1, iconSize / 2, iconSize, iconSize / 2);
        }

        return bitmap;
    }

    public ObservableCollection<FTreeItem> Items
    {
        get => items;
        set
        {
            // Clears every existing node before taking the new collection, so assigning Items
            // fully rebuilds the tree rather than merging into it.
            Nodes.Clear();
            items = value;
            // Builds three levels only: top items, their children and their grandchildren. A null
            // from AddNode means the item was filtered out, and its whole subtree is then skipped.
            foreach (var item in value)
            {
                var node = AddNode(item, null);
                if (node == null)
                {
                    continue;
                }

                foreach (var child in item.FChildren)
                {
                    var childNode = AddNode(child, node);
                    if (childNode == null)
                    {
                        continue;
                    }

                    foreach (var grandChild in child.FChildren)
                    {
                        AddNode(grandChild, childNode);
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
            var node = SelectedNode;
            if (node == null)
            {
                return null;
            }

            // Tag holds the FTreeItem set by AddNode, so the cast gets back the item behind the
            // selected node.
            return (FTreeItem)node.Tag;
        }
        set
        {
            // Searches all levels for nodes whose Name equals the key. Selection changes only on
            // exactly one match, and only when that node is not already selected, so AfterSelect
            // is not raised again for the same node.
            var found = Nodes.Find(value.FKey, true);
            if (found.Length == 1 && SelectedNode != found[0])
            {
                SelectedNode = found[0];
            }
        }
    }

    public event EventHandler SelectionChanged;

    public event EventHandler DoubleClicked;

    void HandleAfterSelect(object sender, TreeViewEventArgs e)
    {
        // Copies the delegate to a local before the null check, so an unsubscribe between the
        // check and the call cannot cause a null invocation.
        var handler = SelectionChanged;
        handler?.Invoke(sender, EventArgs.Empty);
    }

    void HandleDoubleClick(object sender, EventArgs e)
    {
        var handler = DoubleClicked;
        handler?.Invoke(sender, EventArgs.Empty);
    }

    TreeNode AddNode(FTreeItem item, TreeNode parent)
    {
        // Items whose key is in UiTheme.extraItems get no node, and the null return tells callers
        // to skip that item's children too.
        if (UiTheme.extraItems.Contains(item.FKey))
        {
            return null;
        }

        var node = new TreeNode(item.FName);
        node.Tag = item;
        node.ImageKey = StringPool.GetString(313526136);
        // The node Name is the item key, and FindNode and Nodes.Find rely on this to map items
        // back to nodes.
        node.Name = item.FKey;
        if (item.FIcon != null)
        {
            // A node with its own icon gets a new GUID as its image key, so its converted bitmap
            // is stored as a separate image-list entry.
            var guid = Guid.NewGuid();
            var imageKey = guid.ToString();
            if (!imageList.Images.ContainsKey(imageKey))
            {
                imageList.Images.Add(imageKey, BitmapExtensions.SkBitmapToBitmap(item.FIcon));
            }

            node.ImageKey = imageKey;
            node.SelectedImageKey = imageKey;
        }
        else
        {
            node.ImageKey = StringPool.GetString(313526136);
            node.SelectedImageKey = StringPool.GetString(313526136);
        }


        // A null parent places the node at the top level.
        if (parent == null)
        {
            Nodes.Add(node);
        }
        else
        {
            parent.Nodes.Add(node);
        }

        return node;
    }

    public void UpdateItem(FTreeItem item)
    {
        // Only items found within the first three levels can be updated, and any other item is
        // ignored.
        var node = FindNode(item);
        if (node == null)
        {
            return;
        }

        node.Text = item.FName;
        if (item.FIcon != null)
        {
            // Replaces an earlier image stored under the item's key, so repeated updates keep one
            // entry per key.
            if (imageList.Images.ContainsKey(item.FKey))
            {
                imageList.Images.RemoveByKey(item.FKey);
            }

            imageList.Images.Add(item.FKey, BitmapExtensions.SkBitmapToBitmap(item.FIcon));

            node.ImageKey = item.FKey;
            node.SelectedImageKey = item.FKey;
        }
        else
        {
            node.ImageKey = StringPool.GetString(313526136);
            node.SelectedImageKey = StringPool.GetString(313526136);
        }

        // Reconciles the direct children. Child nodes matched by key get new text and a new icon,
        // and children with no matching node are added through AddNode. Grandchild nodes are not
        // updated here.
        foreach (var child in item.FChildren)
        {
            var found = false;
            foreach (TreeNode childNode in node.Nodes)
            {
                if (!childNode.Name.Equals(child.FKey))
                {
                    continue;
                }

                found = true;
                childNode.Text = child.FName;
                if (child.FIcon == null)
                {
                    childNode.ImageKey = StringPool.GetString(313526136);
                    childNode.SelectedImageKey = StringPool.GetString(313526136);
                    continue;
                }

                // A failure while converting or storing a child's icon is swallowed, and the child
                // node then keeps its previous image.
                try
                {
                    if (imageList.Images.ContainsKey(child.FKey))
                    {
                        imageList.Images.RemoveByKey(child.FKey);
                    }

                    imageList.Images.Add(child.FKey, BitmapExtensions.SkBitmapToBitmap(child.FIcon));

                    childNode.ImageKey = child.FKey;
                    childNode.SelectedImageKey = child.FKey;
                }
                catch (Exception)
                {
                    // ignored
                }
            }

            if (!found)
            {
                AddNode(child, node);
            }
        }

        {
            // Child nodes whose key no longer appears among the item's children are collected
            // first and removed afterwards. Removing them while enumerating node.Nodes would
            // change the collection being looped over.
            var removed = new List<TreeNode>();
            foreach (TreeNode childNode in node.Nodes)
            {
                var match = item.FChildren.FirstOrDefault(c => c.FKey == childNode.Name);
                if (match == null)
                {
                    removed.Add(childNode);
                }
            }

            foreach (var childNode in removed)
            {
                childNode.Remove();
            }

            GC.Collect();
        }
    }

    /// <summary>
    /// Creates the node first, then records the item in the top-level list when there is no parent.
    /// Otherwise it records the item in the children of the item held in the parent node's Tag.
    /// </summary>
    public void AddItem(FTreeItem item, FTreeItem parent)
    {
        // With a parent given that has no node, the item is only added to that parent's children
        // and no node is created.
        TreeNode parentNode = null;
        if (parent != null)
        {
            parentNode = FindNode(parent);
            if (parentNode == null)
            {
                parent.FChildren.Add(item);
                return;
            }
        }

        AddNode(item, parentNode);
        if (parent == null)
        {
            items.Add(item);
        }
        else
        {
            var parentItem = (FTreeItem)parentNode.Tag;
            parentItem.FChildren.Add(item);
        }
    }

    public void RemoveItem(FTreeItem item)
    {
        var node = FindNode(item);
        if (node == null)
        {
            return;
        }

        // Tries the top level, then each child collection, then each grandchild collection. Remove
        // does nothing on a collection that lacks the node, so the node is dropped from whichever
        // level holds it.
        Nodes.Remove(node);
        foreach (TreeNode topNode in Nodes)
        {
            topNode.Nodes.Remove(node);
            foreach (TreeNode childNode in topNode.Nodes)
            {
                childNode.Nodes.Remove(node);
            }
        }

        // Mirrors the node removal on the item side. A hit among a top item's children ends the
        // whole search, while a hit among grandchildren only ends the scan of that top item.
        if (!items.Remove(item))
        {
            foreach (var topItem in items)
            {
                if (topItem.FChildren.Remove(item))
                {
                    break;
                }

                foreach (var childItem in topItem.FChildren)
                {
                    if (childItem.FChildren.Remove(item))
                    {
                        break;
                    }
                }
            }
        }
    }

    TreeNode FindNode(FTreeItem item)
    {
        // Searches three levels depth first, comparing node names to the key with ordinal
        // equality. The first match wins, so with duplicate keys the earliest node is returned.
        foreach (TreeNode topNode in Nodes)
        {
            if (topNode.Name.Equals(item.FKey))
            {
                return topNode;
            }

            foreach (TreeNode childNode in topNode.Nodes)
            {
                if (childNode.Name.Equals(item.FKey))
                {
                    return childNode;
                }

                foreach (TreeNode grandChildNode in childNode.Nodes)
                {
                    if (grandChildNode.Name.Equals(item.FKey))
                    {
                        return grandChildNode;
                    }
                }
            }
        }

        return null;
    }

    public void MoveItemUp(FTreeItem item)
    {
        // Moves the item one place up in the collection that holds it, then moves its node the
        // same way. Math.Max pins index 0: the first item is removed and put back at 0, so it
        // stays first.
        var index = items.IndexOf(item);
        if (index != -1)
        {
            items.RemoveAt(index);
            var newIndex = Math.Max(index - 1, 0);
            items.Insert(newIndex, item);
        }
        else
        {
            // Only the children of top-level items are searched, so grandchild items are not
            // reordered.
            foreach (var parent in items)
            {
                index = parent.FChildren.IndexOf(item);
                if (index == -1)
                {
                    continue;
                }

                parent.FChildren.RemoveAt(index);
                var newChildIndex = Math.Max(index - 1, 0);
                parent.FChildren.Insert(newChildIndex, item);
            }
        }

        var node = FindNode(item);
        if (node == null)
        {
            return;
        }

        // The node is moved at the top level or among a top node's children, and deeper nodes keep
        // their position.
        index = Nodes.IndexOf(node);
        if (index != -1)
        {
            Nodes.RemoveAt(index);
            var newNodeIndex = Math.Max(index - 1, 0);
            Nodes.Insert(newNodeIndex, node);
        }
        else
        {
            foreach (TreeNode topNode in Nodes)
            {
                index = topNode.Nodes.IndexOf(node);
                if (index != -1)
                {
                    topNode.Nodes.RemoveAt(index);
                    var newChildNodeIndex = Math.Max(index - 1, 0);
                    topNode.Nodes.Insert(newChildNodeIndex, node);
                }
            }
        }
    }

    public void MoveItemDown(FTreeItem item)
    {
        var index = items.IndexOf(item);
        if (index != -1)
        {
            items.RemoveAt(index);
            // After RemoveAt the list is one shorter, so Math.Min with Count lets the last item
            // return to the end. With 3 items, index 2 is removed, Count becomes 2, and the item
            // is reinserted at 2.
            var newIndex = Math.Min(index + 1, items.Count);
            items.Insert(newIndex, item);
        }
        else
        {
            foreach (var parent in items)
            {
                index = parent.FChildren.IndexOf(item);
                if (index == -1)
                {
                    continue;
                }

                parent.FChildren.RemoveAt(index);
                // The same clamp applies within each parent's children: the last child is
                // reinserted at the new Count and stays last.
                var newChildIndex = Math.Min(index + 1, parent.FChildren.Count);
                parent.FChildren.Insert(newChildIndex, item);
            }
        }

        var node = FindNode(item);
        if (node == null)
        {
            return;
        }

        index = Nodes.IndexOf(node);
        if (index != -1)
        {
            Nodes.RemoveAt(index);
            // Nodes.Count is read after the removal, so a last top node is reinserted at the end
            // and keeps its place.
            var newNodeIndex = Math.Min(index + 1, Nodes.Count);
            Nodes.Insert(newNodeIndex, node);
        }
        else
        {
            foreach (TreeNode topNode in Nodes)
            {
                index = topNode.Nodes.IndexOf(node);
                if (index != -1)
                {
                    topNode.Nodes.RemoveAt(index);
                    var newChildNodeIndex = Math.Min(index + 1, topNode.Nodes.Count);
                    topNode.Nodes.Insert(newChildNodeIndex, node);
                }
            }
        }
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
    }

    public string GetName() => Name;

    public void SetName(string value) => Name = value;

    public string GetNote() => note;

    public void SetNote(string value) => note = value;

    public bool GetIsVisible() => Enabled;

    public void SetIsVisible(bool value) => Enabled = value;

    public int GetOrder() => Height;

    public void SetOrder(int value) => Height = value;

    public int GetDepth() => Width;

    public void SetDepth(int value) => Width = value;

    public bool GetIsLocked() => Visible;

    public void SetIsLocked(bool value) => Visible = value;

    public int GetParentId() => Location.Y;

    public void SetParentId(int value) => Location = new Point(Location.X, value);

    public int GetGroupId() => Location.X;

    public void SetGroupId(int value) => Location = new Point(value, Location.Y);

    /// <summary>
    /// The constructor sets this to 1, and it is otherwise only changed through SetStateCode.
    /// </summary>
    public int GetStateCode() => stateCode;

    public void SetStateCode(int value) => stateCode = value;

    public object GetTag() => Tag;

    public void SetTag(object value) => Tag = value;

    public int GetKind() => kind;

    public void SetKind(int value) => kind = value;
}
