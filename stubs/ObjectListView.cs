// Stand-in for ObjectListView (namespace BrightIdeasSoftware), which no package registry serves for
// this build. A small working tree list on the WinForms ListView with only the members MiteZa calls:
// TreeListView (roots, expand/collapse, aspect and image getters per column, FormatRow, CellClick and
// cell tool tips, owner-drawn selection colours), OLVColumn and the event argument classes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace BrightIdeasSoftware;

public delegate object AspectGetterDelegate(object rowObject);

public delegate object ImageGetterDelegate(object rowObject);

public delegate bool CanExpandGetterDelegate(object model);

public delegate IEnumerable ChildrenGetterDelegate(object model);

public class OLVColumn : ColumnHeader
{
    public string AspectName { get; set; }

    public AspectGetterDelegate AspectGetter { get; set; }

    /// <summary>Returns an image list key (string), an image list index (int) or an Image.</summary>
    public ImageGetterDelegate ImageGetter { get; set; }

    public bool FillsFreeSpace { get; set; }

    /// <summary>
    /// This is never read: cell text is always centred vertically in OnDrawSubItem. ObjectListView
    /// uses this value to place the cell contents.
    /// </summary>
    public StringAlignment? CellVerticalAlignment { get; set; }

    /// <summary>The cell value: the aspect getter's result, else the property or field named AspectName.</summary>
    public object GetValue(object rowObject)
    {
        if (rowObject == null)
        {
            return null;
        }
        if (AspectGetter != null)
        {
            return AspectGetter(rowObject);
        }
        if (string.IsNullOrEmpty(AspectName))
        {
            return null;
        }
        object value = rowObject;
        foreach (string part in AspectName.Split('.'))
        {
            if (value == null)
            {
                return null;
            }
            Type type = value.GetType();
            // Only properties and fields, public or not, are looked up here. ObjectListView's
            // aspect names can also call parameterless methods; such a name gives null in this
            // stub.
            PropertyInfo property = type.GetProperty(part, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (property != null)
            {
                value = property.GetValue(value, null);
                continue;
            }
            FieldInfo field = type.GetField(part, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (field == null)
            {
                return null;
            }
            value = field.GetValue(value);
        }
        return value;
    }

    public string GetStringValue(object rowObject)
    {
        return Convert.ToString(GetValue(rowObject)) ?? string.Empty;
    }
}

public class OLVListItem : ListViewItem
{
    public OLVListItem(object rowObject, int level)
    {
        RowObject = rowObject;
        Level = level;
    }

    public object RowObject { get; }

    public int Level { get; }
}

public class FormatRowEventArgs : EventArgs
{
    public OLVListItem Item { get; internal set; }

    public object Model => Item?.RowObject;

    public int RowIndex { get; internal set; }

    public TreeListView ListView { get; internal set; }
}

public class CellClickEventArgs : EventArgs
{
    public object Model { get; internal set; }

    public int ColumnIndex { get; internal set; }

    public int RowIndex { get; internal set; }

    public OLVColumn Column { get; internal set; }

    public OLVListItem Item { get; internal set; }

    public MouseButtons Button { get; internal set; }

    public int ClickCount { get; internal set; }
}

public class ToolTipShowingEventArgs : EventArgs
{
    public object Model { get; internal set; }

    public int ColumnIndex { get; internal set; }

    public int RowIndex { get; internal set; }

    public OLVColumn Column { get; internal set; }

    public string Text { get; set; }

    public string Title { get; set; }

    public bool? IsBalloon { get; set; }

    public ToolTipControl.StandardIcons? StandardIcon { get; set; }
}

/// <summary>The tool tip the tree list shows for cells.</summary>
public class ToolTipControl : ToolTip
{
    public enum StandardIcons
    {
        None = 0,
        Info = 1,
        Warning = 2,
        Error = 3,
        InfoLarge = 4,
        WarningLarge = 5,
        ErrorLarge = 6
    }

    internal static ToolTipIcon ToToolTipIcon(StandardIcons icon) => icon switch
    {
        StandardIcons.Info or StandardIcons.InfoLarge => ToolTipIcon.Info,
        StandardIcons.Warning or StandardIcons.WarningLarge => ToolTipIcon.Warning,
        StandardIcons.Error or StandardIcons.ErrorLarge => ToolTipIcon.Error,
        _ => ToolTipIcon.None,
    };
}

public class TreeListView : ListView, ISupportInitialize
{
    private const int IndentWidth = 16;

    private readonly List<object> roots = new List<object>();
    private readonly HashSet<object> expanded = new HashSet<object>();
    private readonly List<KeyValuePair<object, int>> rows = new List<KeyValuePair<object, int>>();
    private readonly ToolTipControl cellToolTip = new ToolTipControl();
    private int toolTipRow = -1;
    private int toolTipColumn = -1;
    private bool initializing;

    public TreeListView()
    {
        View = View.Details;
        FullRowSelect = true;
        SmallImageList = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(16, 16) };
    }

    public event EventHandler<CellClickEventArgs> CellClick;

    public event EventHandler<FormatRowEventArgs> FormatRow;

    public event EventHandler<ToolTipShowingEventArgs> CellToolTipShowing;

    public class TreeRenderer
    {
        /// <summary>Pen of the lines joining a node to its children.</summary>
        public Pen LinePen { get; set; } = new Pen(SystemColors.ControlDark) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dot };
    }

    public List<OLVColumn> AllColumns { get; } = new List<OLVColumn>();

    public TreeRenderer TreeColumnRenderer { get; set; } = new TreeRenderer();

    public Color SelectedBackColor { get; set; } = SystemColors.Highlight;

    public Color SelectedForeColor { get; set; } = SystemColors.HighlightText;

    /// <summary>
    /// This is stored but never read, because the stub has no cell editing. In ObjectListView it
    /// makes the cell editor cover the whole cell.
    /// </summary>
    public bool CellEditUseWholeCell { get; set; }

    public CanExpandGetterDelegate CanExpandGetter { get; set; }

    public ChildrenGetterDelegate ChildrenGetter { get; set; }

    /// <summary>
    /// Read-only in this stub, whereas ObjectListView's Roots can also be set to replace all roots
    /// at once.
    /// </summary>
    public IEnumerable Roots => roots;

    void ISupportInitialize.BeginInit()
    {
        initializing = true;
    }

    void ISupportInitialize.EndInit()
    {
        initializing = false;
        RebuildRows();
    }

    public void AddObject(object modelObject)
    {
        roots.Add(modelObject);
        RebuildRows();
    }

    public void RemoveObject(object modelObject)
    {
        roots.Remove(modelObject);
        expanded.Remove(modelObject);
        RebuildRows();
    }

    /// <summary>
    /// The argument is ignored and every row is rebuilt. ObjectListView refreshes only the rows of
    /// the given object.
    /// </summary>
    public void RefreshObject(object modelObject)
    {
        RebuildRows();
    }

    /// <summary>
    /// The list is ignored here as well, and every row is rebuilt.
    /// </summary>
    public void RefreshObjects(IList modelObjects)
    {
        RebuildRows();
    }

    public bool CanExpand(object model)
    {
        return model != null && CanExpandGetter != null && CanExpandGetter(model);
    }

    public bool IsExpanded(object model)
    {
        return model != null && expanded.Contains(model);
    }

    public void Expand(object model)
    {
        if (CanExpand(model) && expanded.Add(model))
        {
            RebuildRows();
        }
    }

    public void Collapse(object model)
    {
        if (expanded.Remove(model))
        {
            RebuildRows();
        }
    }

    public void ToggleExpansion(object model)
    {
        if (IsExpanded(model))
        {
            Collapse(model);
        }
        else
        {
            Expand(model);
        }
    }

    /// <summary>Flattens the roots and the children of expanded nodes into the visible rows.</summary>
    private void RebuildRows()
    {
        if (initializing)
        {
            return;
        }
        rows.Clear();
        foreach (object root in roots)
        {
            AddRow(root, 0);
        }
        if (VirtualMode)
        {
            VirtualListSize = rows.Count;
        }
        else
        {
            BeginUpdate();
            Items.Clear();
            for (int i = 0; i < rows.Count; i++)
            {
                Items.Add(MakeItem(i));
            }
            EndUpdate();
        }
        ResizeFreeSpaceFillingColumns();
        Invalidate();
    }

    private void AddRow(object model, int level)
    {
        rows.Add(new KeyValuePair<object, int>(model, level));
        if (!IsExpanded(model) || !CanExpand(model) || ChildrenGetter == null)
        {
            return;
        }
        IEnumerable children = ChildrenGetter(model);
        if (children == null)
        {
            return;
        }
        foreach (object child in children)
        {
            AddRow(child, level + 1);
        }
    }

    private OLVColumn ColumnAt(int index)
    {
        return index >= 0 && index < Columns.Count ? Columns[index] as OLVColumn : null;
    }

    private OLVListItem MakeItem(int index)
    {
        object model = rows[index].Key;
        OLVListItem item = new OLVListItem(model, rows[index].Value);
        for (int c = 0; c < Columns.Count; c++)
        {
            OLVColumn column = ColumnAt(c);
            string text = column == null || column.ImageGetter != null ? string.Empty : column.GetStringValue(model);
            if (c == 0)
            {
                item.Text = text;
            }
            else
            {
                item.SubItems.Add(text);
            }
        }
        FormatRow?.Invoke(this, new FormatRowEventArgs { Item = item, RowIndex = index, ListView = this });
        return item;
    }

    protected override void OnRetrieveVirtualItem(RetrieveVirtualItemEventArgs e)
    {
        if (e.ItemIndex >= 0 && e.ItemIndex < rows.Count)
        {
            e.Item = MakeItem(e.ItemIndex);
        }
        base.OnRetrieveVirtualItem(e);
    }

    private object ModelAt(int rowIndex)
    {
        return rowIndex >= 0 && rowIndex < rows.Count ? rows[rowIndex].Key : null;
    }

    /// <summary>The column under x, in display order.</summary>
    private int ColumnIndexAt(int x)
    {
        int left = 0;
        foreach (ColumnHeader column in Columns)
        {
            if (x >= left && x < left + column.Width)
            {
                return column.Index;
            }
            left += column.Width;
        }
        return -1;
    }

    private int ColumnLeft(int columnIndex)
    {
        int left = 0;
        foreach (ColumnHeader column in Columns)
        {
            if (column.Index == columnIndex)
            {
                return left;
            }
            left += column.Width;
        }
        return left;
    }

    private bool IsOnExpander(int rowIndex, int columnIndex, int x)
    {
        if (columnIndex != 0 || rowIndex < 0 || rowIndex >= rows.Count)
        {
            return false;
        }
        int glyphLeft = ColumnLeft(0) + rows[rowIndex].Value * IndentWidth;
        return x >= glyphLeft && x < glyphLeft + IndentWidth;
    }

    protected override void OnMouseClick(MouseEventArgs e)
    {
        base.OnMouseClick(e);
        ListViewItem hit = GetItemAt(e.X, e.Y);
        if (hit == null)
        {
            return;
        }
        int rowIndex = hit.Index;
        int columnIndex = ColumnIndexAt(e.X);
        object model = ModelAt(rowIndex);
        if (IsOnExpander(rowIndex, columnIndex, e.X) && CanExpand(model))
        {
            ToggleExpansion(model);
            return;
        }
        CellClick?.Invoke(this, new CellClickEventArgs
        {
            Model = model,
            ColumnIndex = columnIndex,
            RowIndex = rowIndex,
            Column = ColumnAt(columnIndex),
            Item = hit as OLVListItem,
            Button = e.Button,
            ClickCount = e.Clicks,
        });
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        base.OnKeyDown(e);
        if (SelectedIndices.Count != 1)
        {
            return;
        }
        object model = ModelAt(SelectedIndices[0]);
        if (e.KeyCode == Keys.Right)
        {
            Expand(model);
        }
        else if (e.KeyCode == Keys.Left)
        {
            Collapse(model);
        }
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        base.OnMouseMove(e);
        ListViewItem hit = GetItemAt(e.X, e.Y);
        int rowIndex = hit?.Index ?? -1;
        int columnIndex = hit == null ? -1 : ColumnIndexAt(e.X);
        if (rowIndex == toolTipRow && columnIndex == toolTipColumn)
        {
            return;
        }
        toolTipRow = rowIndex;
        toolTipColumn = columnIndex;
        cellToolTip.Hide(this);
        if (rowIndex < 0 || columnIndex < 0 || CellToolTipShowing == null)
        {
            return;
        }
        ToolTipShowingEventArgs args = new ToolTipShowingEventArgs
        {
            Model = ModelAt(rowIndex),
            ColumnIndex = columnIndex,
            RowIndex = rowIndex,
            Column = ColumnAt(columnIndex),
        };
        CellToolTipShowing(this, args);
        if (string.IsNullOrEmpty(args.Text))
        {
            return;
        }
        cellToolTip.IsBalloon = args.IsBalloon ?? false;
        cellToolTip.ToolTipIcon = args.StandardIcon.HasValue ? ToolTipControl.ToToolTipIcon(args.StandardIcon.Value) : ToolTipIcon.None;
        cellToolTip.ToolTipTitle = args.Title ?? string.Empty;
        cellToolTip.Show(args.Text, this, e.X, e.Y + 20, 5000);
    }

    protected override void OnMouseLeave(EventArgs e)
    {
        base.OnMouseLeave(e);
        toolTipRow = -1;
        toolTipColumn = -1;
        cellToolTip.Hide(this);
    }

    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
        ResizeFreeSpaceFillingColumns();
    }

    /// <summary>Columns marked FillsFreeSpace share the width the other columns leave.</summary>
    private void ResizeFreeSpaceFillingColumns()
    {
        int fixedWidth = 0;
        int fillers = 0;
        foreach (ColumnHeader column in Columns)
        {
            if (column is OLVColumn olv && olv.FillsFreeSpace)
            {
                fillers++;
            }
            else
            {
                fixedWidth += column.Width;
            }
        }
        if (fillers == 0)
        {
            return;
        }
        int free = Math.Max(20 * fillers, ClientSize.Width - fixedWidth);
        foreach (ColumnHeader column in Columns)
        {
            if (column is OLVColumn olv && olv.FillsFreeSpace)
            {
                column.Width = free / fillers;
            }
        }
    }

    protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
    {
        e.DrawDefault = true;
        base.OnDrawColumnHeader(e);
    }

    protected override void OnDrawItem(DrawListViewItemEventArgs e)
    {
        // In the details view the cells are drawn one by one in OnDrawSubItem.
        e.DrawDefault = View != View.Details;
        base.OnDrawItem(e);
    }

    protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
    {
        base.OnDrawSubItem(e);
        OLVListItem item = e.Item as OLVListItem;
        bool selected = e.Item.Selected || (e.ItemState & ListViewItemStates.Selected) != 0;
        Color back = selected ? SelectedBackColor : e.Item.BackColor;
        Color fore = selected ? SelectedForeColor : e.Item.ForeColor;
        Rectangle bounds = e.Bounds;
        using (SolidBrush brush = new SolidBrush(back))
        {
            e.Graphics.FillRectangle(brush, bounds);
        }
        OLVColumn column = ColumnAt(e.ColumnIndex);
        object model = item?.RowObject;
        if (e.ColumnIndex == 0 && item != null)
        {
            int glyphLeft = bounds.Left + item.Level * IndentWidth;
            if (item.Level > 0 && TreeColumnRenderer?.LinePen != null)
            {
                int midY = bounds.Top + bounds.Height / 2;
                e.Graphics.DrawLine(TreeColumnRenderer.LinePen, glyphLeft - IndentWidth / 2, bounds.Top, glyphLeft - IndentWidth / 2, midY);
                e.Graphics.DrawLine(TreeColumnRenderer.LinePen, glyphLeft - IndentWidth / 2, midY, glyphLeft, midY);
            }
            if (CanExpand(model))
            {
                Rectangle box = new Rectangle(glyphLeft + 3, bounds.Top + (bounds.Height - 9) / 2, 8, 8);
                using (Pen pen = new Pen(fore))
                {
                    e.Graphics.DrawRectangle(pen, box);
                    e.Graphics.DrawLine(pen, box.Left + 2, box.Top + 4, box.Right - 2, box.Top + 4);
                    if (!IsExpanded(model))
                    {
                        e.Graphics.DrawLine(pen, box.Left + 4, box.Top + 2, box.Left + 4, box.Bottom - 2);
                    }
                }
            }
            bounds = new Rectangle(glyphLeft + IndentWidth, bounds.Top, Math.Max(0, bounds.Right - glyphLeft - IndentWidth), bounds.Height);
        }
        if (column?.ImageGetter != null)
        {
            Image image = ResolveImage(column.ImageGetter(model));
            if (image != null)
            {
                int x = bounds.Left + (bounds.Width - image.Width) / 2;
                int y = bounds.Top + (bounds.Height - image.Height) / 2;
                e.Graphics.DrawImage(image, x, y, image.Width, image.Height);
            }
            return;
        }
        TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix;
        HorizontalAlignment align = column?.TextAlign ?? HorizontalAlignment.Left;
        flags |= align == HorizontalAlignment.Center ? TextFormatFlags.HorizontalCenter : align == HorizontalAlignment.Right ? TextFormatFlags.Right : TextFormatFlags.Left;
        TextRenderer.DrawText(e.Graphics, e.SubItem?.Text ?? string.Empty, e.Item.Font ?? Font, bounds, fore, flags);
    }

    private Image ResolveImage(object imageSelector)
    {
        if (imageSelector is Image image)
        {
            return image;
        }
        if (SmallImageList == null)
        {
            return null;
        }
        if (imageSelector is string key && SmallImageList.Images.ContainsKey(key))
        {
            return SmallImageList.Images[key];
        }
        if (imageSelector is int index && index >= 0 && index < SmallImageList.Images.Count)
        {
            return SmallImageList.Images[index];
        }
        return null;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            cellToolTip.Dispose();
        }
        base.Dispose(disposing);
    }
}
