/*
 * Shows FTreeNode objects as a tree in an ObjectListView TreeListView, with a name column followed
 * by five narrow icon columns. The constructor builds the designer controls first and only then
 * wires the aspect and image getters, the expansion rules and the cell event handlers, so
 * InitializeComponent has to run before those setups. Icon bitmaps are converted once and cached
 * by key in the view's small image list, and the image getters return those keys. Clicks on the
 * name cell go to the node and clicks on an icon cell go to the matching icon, while the interface
 * accessors are kept on the control's own size, location and state properties.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using BrightIdeasSoftware;
using FTreeListObjects;

public sealed class TreeListPanel : UserControl, ITreeNodeHost, INamedObject
{
    /// <summary>
    /// Holds the root nodes: AddNode and RemoveNode keep it in step with the view, and RefreshRows
    /// refreshes its contents as a group.
    /// </summary>
    private ObservableCollection<FTreeNode> FFTreeNodes;
    private IContainer components;
    private int FFNumbOfVisibleSubNodes = 16;
    private int FStateCode;
    private int FKind;

    public TreeListPanel(string c_, int d_, int e_)
    {
        SetNodes(new ObservableCollection<FTreeNode>());
        InitializeComponent();
        // Runs after InitializeComponent, which sets Name to a fixed string; reversing the order
        // would leave every panel with that same name.
        SetName(Guid.NewGuid().ToString());
        SetupDataAccessors();
        SetupExpansion();

        TreeListView.TreeRenderer renderer = FTreeListView.TreeColumnRenderer;

        renderer.LinePen = new Pen(Color.Firebrick, 0.5F) {DashStyle = DashStyle.Dot};
        
        FTreeListView.CellClick += OnClickHandler;
        FTreeListView.FormatRow += OnFormatHandler;
        FTreeListView.CellToolTipShowing += OnToolTipHandler;

        FTreeListView.Height = d_;

        FFNumbOfVisibleSubNodes = e_;
        
        FTreeListView.OwnerDraw = true;

        // These match the colours OnFormatHandler gives rows whose FSelected is set, so flagged
        // rows look the same as selected ones.
        FTreeListView.SelectedBackColor = SystemColors.Highlight;
        FTreeListView.SelectedForeColor = Color.White;

        // Set after InitializeComponent, which blanks the header text.
        FNameColumn.Text = c_;
    }

    public ObservableCollection<FTreeNode> GetNodes()
    {
        return FFTreeNodes;
    }

    public void SetNodes(ObservableCollection<FTreeNode> value)
    {
        FFTreeNodes = value;
    }

    private void OnFormatHandler(object? sender, FormatRowEventArgs e)
    {
        FTreeNode? t = e.Model as FTreeNode;
        
        if (t == null)
            return;

        if (t.FSelected)
        {
            e.Item!.BackColor = SystemColors.Highlight;
            e.Item.ForeColor = Color.White;
        }
    }

    private void OnToolTipHandler(object? sender, ToolTipShowingEventArgs e)
    {
        if(e.ColumnIndex == 0)
            return;
        if (!(e.Model is FTreeNode))
            return;

        FTreeNode? v = (FTreeNode?)e.Model;

        // Icon columns start at view column 1, so column n reads FTreeIcons[n - 1]; for example,
        // column 3 on a node with two icons is past the end and shows no tooltip.
        if (e.ColumnIndex > v!.FTreeIcons!.Count)
            return;

        if (v.FTreeIcons[e.ColumnIndex - 1] == null)
            return;

        if(string.IsNullOrEmpty(v.FTreeIcons[e.ColumnIndex - 1]!.FToolTip))
            return;

        // A balloon appears only when the icon has a non-empty tooltip; otherwise the default
        // tooltip is left alone.
        e.Text = v.FTreeIcons[e.ColumnIndex - 1]!.FToolTip;
        e.IsBalloon = true;
        e.StandardIcon = ToolTipControl.StandardIcons.Info;
    }

    private void OnClickHandler(object? sender, CellClickEventArgs e)
    {
        FTreeNode? m = e.Model as FTreeNode;
        
        if (m == null)
            return;
        
        // The name column passes the click to the node itself.
        if (e.ColumnIndex == 0)
        {
            m.Click();

            return;
        }

        // Uses the same column-to-icon offset as the tooltip handler: column 1 maps to icon 0.
        int c = e.ColumnIndex - 1;

        if (c >= m.FTreeIcons!.Count) return;
        m.FTreeIcons[c]?.PerformClick();
        // Redraws the row after the click, even when the slot held no icon, so any change the icon
        // made becomes visible.
        FTreeListView.RefreshObject(e.Model);
    }

    public void RefreshRows()
    {
        // Only the objects held in the node collection are refreshed.
        FTreeListView.RefreshObjects(GetNodes());
    }

    public void AddNode(FTreeNode fnode)
    {
        // The view and the collection are updated together, so RefreshRows reaches every node
        // added here.
        FTreeListView.AddObject(fnode);
        GetNodes().Add(fnode);
    }

    public void RemoveNode(FTreeNode fnode)
    {
        FTreeListView.RemoveObject(fnode);
        GetNodes().Remove(fnode);
    }

    private void SetupDataAccessors()
    {
        FNameColumn.AspectGetter = delegate(object x)
        {
            if (x is FTreeNode)
                return ((FTreeNode)x).FName;
            
            return string.Empty;
        };

        // AllColumns indices 1 to 5 are FColumnA to FColumnE, in the order InitializeComponent
        // adds them. Clearing AspectName stops these cells from showing text and leaves only the
        // image.
        FTreeListView.AllColumns[1].AspectName = null;
        FTreeListView.AllColumns[1].ImageGetter = AGetImage1;

        FTreeListView.AllColumns[2].AspectName = null;
        FTreeListView.AllColumns[2].ImageGetter = AGetImage2;

        FTreeListView.AllColumns[3].AspectName = null;
        // Column 3 uses an inline getter of the same shape as AGetImage1.
        FTreeListView.AllColumns[3].ImageGetter = delegate(object x)
        {
            FTreeNode? e = x as FTreeNode;
            
            if (e == null)
                return null;
            if (e.FIcon3 == null)
                return null;

            return ACollect(e.FIcon3);
        };

        FTreeListView.AllColumns[4].AspectName = null;
        FTreeListView.AllColumns[4].ImageGetter = AGetImage4;

        FTreeListView.AllColumns[5].AspectName = null;
        FTreeListView.AllColumns[5].ImageGetter = AGetImage5;
    }

    /// <summary>
    /// Returns the icon's key for the image getters. The bitmap is converted and stored only the
    /// first time a key is seen, so two icons that share a key both show the first bitmap.
    /// </summary>
    private string ACollect(FTreeIcon fTreeIcon)
    {
        string key = fTreeIcon.FIconKey;

        if (FTreeListView.SmallImageList == null)
            FTreeListView.SmallImageList = new ImageList(components);

        if (!FTreeListView.SmallImageList!.Images.ContainsKey(key))
        {
            FTreeListView.SmallImageList.Images.Add(key, BitmapExtensions.SkBitmapToBitmap(fTreeIcon.FIcon));
        }

        return key;
    }

    private void SetupExpansion()
    {
        FTreeListView.CanExpandGetter = x =>
        {
            FTreeNode? node = x as FTreeNode;
            
            if (node == null)
                return false;

            // A node is expandable only when it already has at least one child.
            return node.FChildren!.Count > 0;
        };
        FTreeListView.ChildrenGetter = x =>
        {
            FTreeNode? n = x as FTreeNode;
            
            // Non-node models get an empty list rather than null.
            if (n == null)
                return new ArrayList();

            return n.FChildren;
        };
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            // components owns the image list created by ACollect.
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    #region Component Designer generated code

    private TreeListView FTreeListView;
    private OLVColumn FNameColumn;
    private OLVColumn FColumnA;
    private OLVColumn FColumnB;
    private OLVColumn FColumnC;
    private OLVColumn FColumnD;
    private OLVColumn FColumnE;
    private string? FSomeName;

    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        FTreeListView = new TreeListView();
        FNameColumn = new OLVColumn();
        FColumnA = new OLVColumn();
        FColumnB = new OLVColumn();
        FColumnC = new OLVColumn();
        FColumnD = new OLVColumn();
        FColumnE = new OLVColumn();
        ((ISupportInitialize)(FTreeListView)).BeginInit();
        SuspendLayout();
        // 
        // mFTreeListView
        // 
        FTreeListView.AllColumns.Add(FNameColumn);
        FTreeListView.AllColumns.Add(FColumnA);
        FTreeListView.AllColumns.Add(FColumnB);
        FTreeListView.AllColumns.Add(FColumnC);
        FTreeListView.AllColumns.Add(FColumnD);
        FTreeListView.AllColumns.Add(FColumnE);
        FTreeListView.CellEditUseWholeCell = false;
        FTreeListView.Columns.AddRange(new ColumnHeader[] { FNameColumn, FColumnA, FColumnB, FColumnC, FColumnD, FColumnE });
        FTreeListView.Cursor = Cursors.Default;
        FTreeListView.Dock = DockStyle.Fill;
        FTreeListView.Location = new Point(0, 0);
        FTreeListView.Name = "FTreeListView";
        FTreeListView.ShowGroups = false;
        FTreeListView.Size = new Size(439, 165);
        FTreeListView.TabIndex = 1;
        FTreeListView.UseCompatibleStateImageBehavior = false;
        FTreeListView.View = View.Details;
        FTreeListView.VirtualMode = true;
        // 
        // mColumn1
        // 
        FNameColumn.AspectName = "FName";
        FNameColumn.FillsFreeSpace = true;
        FNameColumn.Text = string.Empty;
        FNameColumn.Width = 200;
        // 
        // mColumnA
        // 
        FColumnA.AspectName = "TSBToSumA";
        FColumnA.Text = string.Empty;
        FColumnA.TextAlign = HorizontalAlignment.Center;
        FColumnA.Width = 26;
        // 
        // mColumnB
        // 
        FColumnB.AspectName = "TSCToSumB";
        FColumnB.Text = string.Empty;
        FColumnB.TextAlign = HorizontalAlignment.Center;
        FColumnB.Width = 26;
        // 
        // mColumnC
        // 
        FColumnC.CellVerticalAlignment = StringAlignment.Center;
        FColumnC.Text = string.Empty;
        FColumnC.TextAlign = HorizontalAlignment.Center;
        FColumnC.Width = 26;
        // 
        // mColumnD
        // 
        FColumnD.Text = string.Empty;
        FColumnD.TextAlign = HorizontalAlignment.Center;
        FColumnD.Width = 26;
        // 
        // mColumnE
        // 
        FColumnE.Text = string.Empty;
        FColumnE.TextAlign = HorizontalAlignment.Center;
        FColumnE.Width = 26;
        // 
        // mTreeListBoxGridView
        // 
        Controls.Add(FTreeListView);
        Name = "mTreeListBoxGridView";
        Size = new Size(439, 165);
        ((ISupportInitialize)(FTreeListView)).EndInit();
        ResumeLayout(false);
    }

    #endregion

    /* Interface Implementations */
    
    public string GetName()
    {
        return Name;
    }

    public void SetName(string value)
    {
        Name = value;
    }

    public string? GetNote()
    {
        return FSomeName;
    }

    public void SetNote(string? value)
    {
        FSomeName = value;
    }

    public bool GetIsVisible()
    {
        // Visibility is read from and written to Enabled; the Visible property is driven by
        // SetIsLocked further down.
        return Enabled;
    }

    public void SetIsVisible(bool value)
    {
        Enabled = value;
    }

    public int GetOrder()
    {
        // Order and depth are kept in Height and Width, so setting them resizes the panel.
        return Height;
    }

    public void SetOrder(int value)
    {
        Height = value;
    }

    public int GetDepth()
    {
        return Width;
    }

    public void SetDepth(int value)
    {
        Width = value;
    }

    public bool GetIsLocked()
    {
        return Visible;
    }

    public void SetIsLocked(bool value)
    {
        Visible = value;
    }

    public int GetParentId()
    {
        // Parent and group ids are kept in the Y and X of Location; each setter keeps the other
        // coordinate unchanged.
        return Location.Y;
    }

    public void SetParentId(int value)
    {
        Location = new Point(Location.X, value);
    }

    public int GetGroupId()
    {
        return Location.X;
    }

    public void SetGroupId(int value)
    {
        Location = new Point(value, Location.Y);
    }

    public int GetStateCode()
    {
        return FStateCode;
    }

    public void SetStateCode(int value)
    {
        FStateCode = value;
    }

    public object? GetTag()
    {
        return Tag;
    }

    public void SetTag(object? value)
    {
        Tag = value;
    }

    public int GetKind()
    {
        return FKind;
    }

    public void SetKind(int value)
    {
        FKind = value;
    }

    private object? AGetImage1(object? i)
    {
        // Returns an image key string, which the view looks up in SmallImageList. It returns null,
        // meaning no image, when the model is not a node or the icon slot is empty.
        FTreeNode? fTreeNode = i as FTreeNode;

        if (fTreeNode == null)
            return null;
        
        

        if (fTreeNode.FIcon1 == null)
            return null;

        return ACollect(fTreeNode.FIcon1);
    }

    private object? AGetImage2(object? i)
    {
        FTreeNode? fTreeNode = i as FTreeNode;

        if (fTreeNode == null)
            return null;

        if (fTreeNode.FIcon2 == null)
            return null;

        return ACollect(fTreeNode.FIcon2);
    }

    private object? AGetImage4(object? i)
    {
        FTreeNode? fTreeNode = i as FTreeNode;

        if (fTreeNode == null)
            return null;

        if (fTreeNode.FIcon4 == null)
            return null;

        return ACollect(fTreeNode.FIcon4);
    }

    private object? AGetImage5(object? i)
    {
        FTreeNode? fTreeNode = i as FTreeNode;

        if (fTreeNode == null)
            return null;

        if (fTreeNode.FIcon5 == null)
            return null;

        return ACollect(fTreeNode.FIcon5);
    }
}
