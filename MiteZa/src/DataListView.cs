/*
 * An owner-drawn, details-mode ListView that shows payload objects of type T as rows. Each row has
 * a thumbnail in column 0, a text in column 1, and stacked rounded text tags in any further
 * columns. AddItem converts a SkiaSharp bitmap and wraps the payload in a ListEntryItem. The
 * double-click handlers and GetResults read that payload back out of the rows. Columns must be
 * created with ShowMessage before the first AddItem, because AddItem resizes the last column.
 * Hover repainting is tracked through each item's Tag: mouse movement marks and repaints a row,
 * and every invalidation clears all the marks.
 */
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

public sealed class DataListView<T> : ListView, IRenderJob<T>, INamedObject
{
    private ImageList imgListLarge;

    private EventHandler itemDoubleClick;

    private bool isRunning;

    private string note;

    private int stateCode;

    private int kind;

    public int imgListLargeSize = 60;

    private int padding = 5;

    /// <summary>
    /// The icon size sets both the row height and the drawn thumbnail size. For example, 60 gives a
    /// 5 px padding and a 50 px thumbnail, while 16 gives no padding and a 16 px thumbnail.
    /// </summary>
    public DataListView(int iconRenderSize)
    {
        SetName(Guid.NewGuid().ToString());
        SetStateCode(1);
        FullRowSelect = true;
        AutoSize = true;
        SetAutoSizeMode(AutoSizeMode.GrowAndShrink);
        Dock = DockStyle.Fill;
        ShowItemToolTips = false;
        OwnerDraw = true;
        MultiSelect = true;
        View = View.Details;
        base.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
        DoubleBuffered = true;
        if (iconRenderSize == 16)
        {
            padding = 0;
        }
        imgListLarge = new ImageList();
        imgListLargeSize = iconRenderSize - 2 * padding;
        // The image list is one pixel wide and holds no images in this code; assigning it as
        // SmallImageList only makes each details row iconRenderSize pixels tall.
        imgListLarge.ImageSize = new Size(1, iconRenderSize);
        SmallImageList = imgListLarge;
    }

    /// <summary>
    /// Adds a handler to the double-click delegate with a lock-free compare-exchange loop. If
    /// another thread swaps the field between the read and the exchange, the loop retries with the
    /// newer value so neither change is lost.
    /// </summary>
    public void AddProgressChanged(EventHandler eventHandler)
    {
        EventHandler current = itemDoubleClick;
        EventHandler previous;
        do
        {
            previous = current;
            EventHandler combined = (EventHandler)Delegate.Combine(previous, eventHandler);
            current = Interlocked.CompareExchange(ref itemDoubleClick, combined, previous);
        }
        while (current != previous);
    }

    /// <summary>
    /// Mirrors AddProgressChanged with Delegate.Remove. Removing a handler that was never added
    /// leaves the delegate unchanged.
    /// </summary>
    public void RemoveProgressChanged(EventHandler eventHandler)
    {
        EventHandler current = itemDoubleClick;
        EventHandler previous;
        do
        {
            previous = current;
            EventHandler remaining = (EventHandler)Delegate.Remove(previous, eventHandler);
            current = Interlocked.CompareExchange(ref itemDoubleClick, remaining, previous);
        }
        while (current != previous);
    }

    public bool GetIsRunning()
    {
        return isRunning;
    }

    public void SetIsRunning(bool value)
    {
        isRunning = value;
    }

    /// <summary>
    /// After default handling, these three message codes force a full repaint of the owner-drawn
    /// rows.
    /// </summary>
    protected override void WndProc(ref Message m)
    {
        base.WndProc(ref m);
        switch (m.Msg)
        {
            case 276:
            case 277:
            case 522:
                Invalidate();
                break;
        }
    }

    protected override void OnResize(EventArgs e)
    {
        // Width -2 makes the last column fill the remaining client width, so it has to be
        // reapplied after every resize.
        if (Columns.Count > 0)
        {
            Columns[Columns.Count - 1].Width = -2;
        }
        base.OnResize(e);
    }

    /// <summary>
    /// Appends one column to the right. With lastAvailable set, the width argument is ignored and
    /// the column stretches to fill.
    /// </summary>
    public void ShowMessage(int width, string title, bool lastAvailable = false)
    {
        View = View.Details;
        if (lastAvailable)
        {
            width = -2;
        }
        Columns.Add(title, width, HorizontalAlignment.Left);
    }

    /// <summary>
    /// Removes only the columns and leaves the items in place. AddItem needs at least one column to
    /// exist again before it is called.
    /// </summary>
    public void Stop()
    {
        Columns.Clear();
    }

    public void SetPageIndex(int index)
    {
        // An index outside the item range makes the collection indexer throw.
        Items[index].Selected = true;
    }

    public bool CanExecute()
    {
        return MultiSelect;
    }

    public void SetCanExecute(bool value)
    {
        MultiSelect = value;
    }

    public void Clear() => ClearItems();
    public void Add(T item, SKBitmap icon, string text, params string[] snapInfo) => AddItem(item, icon, text, snapInfo);

    public void ClearItems()
    {
        base.Items.Clear();
    }

    /// <summary>
    /// Every row must be a ListEntryItem for this cast to succeed. Handlers receive the row's
    /// payload as the sender, not this control.
    /// </summary>
    protected override void OnMouseDoubleClick(MouseEventArgs e)
    {
        ListViewHitTestInfo hitInfo = HitTest(e.X, e.Y);
        if (hitInfo.Item != null)
        {
            ListEntryItem entry = (ListEntryItem)hitInfo.Item;
            this.itemDoubleClick?.Invoke(entry.GetPayload(), EventArgs.Empty);
        }
        base.OnMouseDoubleClick(e);
    }

    public void AddFinished(EventHandler eventHandler)
    {
        SelectedIndexChanged += eventHandler;
    }

    public void RemoveFinished(EventHandler eventHandler)
    {
        SelectedIndexChanged -= eventHandler;
    }

    public void AddFailed(EventHandler eventHandler)
    {
        VisibleChanged += eventHandler;
    }

    public void RemoveFailed(EventHandler eventHandler)
    {
        VisibleChanged -= eventHandler;
    }

    /// <summary>
    /// When the list is empty, the last column is stretched first. With no columns at all,
    /// Columns[-1] throws. The snapInfo array is copied into the new entry.
    /// </summary>
    public void AddItem(T item, SKBitmap icon, string text, params string[] snapInfo)
    {
        if (base.Items.Count == 0)
        {
            Columns[Columns.Count - 1].Width = -2;
        }
        ListEntryItem entry = new ListEntryItem(item, BitmapExtensions.SkBitmapToBitmap(icon), text, snapInfo.ToArray());
        base.Items.Add(entry);
    }

    /// <summary>
    /// Returns the payloads in SelectedItems order and casts each one to T. The result is empty
    /// when nothing is selected.
    /// </summary>
    public List<T> GetResults()
    {
        List<T> list = new List<T>();
        foreach (object selectedItem in SelectedItems)
        {
            ListEntryItem entry = (ListEntryItem)(ListViewItem)selectedItem;
            list.Add((T)entry.GetPayload());
        }
        return list;
    }

    /// <summary>
    /// Left empty so the background is never erased separately. Together with double buffering,
    /// this avoids flicker, since every row is painted by OnDrawItem.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs pevent)
    {
    }

    protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
    {
        StringFormat format = new StringFormat();
        try
        {
            // Left-aligned headers keep the default Near alignment, so only Right and Center need
            // a case.
            switch (e.Header.TextAlign)
            {
                case HorizontalAlignment.Right:
                    format.Alignment = StringAlignment.Far;
                    break;
                case HorizontalAlignment.Center:
                    format.Alignment = StringAlignment.Center;
                    break;
            }
            format.LineAlignment = StringAlignment.Center;
            e.Graphics.FillRectangle(new SolidBrush(Color.FromArgb(245, 245, 245, 245)), e.Bounds);
            e.Graphics.DrawLine(new Pen(Color.Gainsboro), e.Bounds.X, e.Bounds.Y + e.Bounds.Height - 1, e.Bounds.X + e.Bounds.Width, e.Bounds.Y + e.Bounds.Height - 1);
            e.Graphics.DrawString(e.Header.Text, SystemFonts.DefaultFont, Brushes.Black, e.Bounds, format);
        }
        finally
        {
            format.Dispose();
        }
    }

    /// <summary>
    /// Only a row whose Tag is still null gets repainted. Invalidate runs OnInvalidated
    /// synchronously, which clears every Tag, and only then is this row marked. Staying over the
    /// same row causes no further repaints until another invalidation happens.
    /// </summary>
    protected override void OnMouseMove(MouseEventArgs e)
    {
        base.OnMouseMove(e);
        ListViewItem itemAt = GetItemAt(e.X, e.Y);
        if (itemAt != null && itemAt.Tag == null)
        {
            Invalidate(itemAt.Bounds);
            itemAt.Tag = StringPool.GetString(313525883);
        }
    }

    protected override void OnInvalidated(InvalidateEventArgs e)
    {
        base.OnInvalidated(e);
        foreach (ListViewItem item in Items)
        {
            // The loop stops at the first null entry instead of skipping it.
            if (item == null)
            {
                break;
            }
            item.Tag = null;
        }
    }

    protected override void OnDrawItem(DrawListViewItemEventArgs e)
    {
        ListViewItem item = e.Item;
        // The item colours are set before DrawBackground, because DrawBackground paints with the
        // item's BackColor.
        if (SelectedIndices.Contains(item.Index))
        {
            item.BackColor = SystemColors.Highlight;
            item.ForeColor = Color.White;
        }
        else
        {
            item.BackColor = SystemColors.Window;
            item.ForeColor = SystemColors.ControlText;
        }
        e.DrawBackground();
        e.Graphics.DrawLine(new Pen(Color.Gainsboro), e.Bounds.X, e.Bounds.Y + e.Bounds.Height - 1, e.Bounds.X + e.Bounds.Width, e.Bounds.Y + e.Bounds.Height - 1);
        // The focused row gets a dotted border over its full bounds on top of the bottom separator
        // line.
        if ((e.State & ListViewItemStates.Focused) != 0)
        {
            Pen pen = new Pen(Color.Brown);
            pen.DashStyle = DashStyle.Dot;
            e.Graphics.DrawRectangle(pen, e.Bounds);
        }
    }

    protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
    {
        ListEntryItem entry = (ListEntryItem)e.Item;
        SKColor headerColor = UiTheme.GetHeaderColor();
        SKColor contrastColor = UiTheme.PickContrastColor(0.3f);
        if (e.ColumnIndex == 0)
        {
            if (entry.Thumbnail == null)
            {
                return;
            }
            int offset = 0;
            int size = imgListLargeSize;
            // A thumbnail narrower than the slot is drawn at its own width and centred. The offset
            // is applied to both x and y, using the width for both. For example, a 50 px slot with
            // a 30 px thumbnail gives offset 10 and a 30x30 image. Wider thumbnails are scaled
            // into the full slot.
            if (entry.Thumbnail.Width < size)
            {
                offset = (imgListLargeSize - entry.Thumbnail.Width) / 2;
                size = entry.Thumbnail.Width;
            }
            int x = e.Bounds.X + padding + offset;
            int y = e.Bounds.Y + padding + offset;
            e.Graphics.DrawImage(entry.Thumbnail, x, y, size, size);
            if (GetIsRunning())
            {
                e.Graphics.DrawRectangle(new Pen(Color.Gray), x, y, size, size);
            }
        }
        else if (e.ColumnIndex == 1)
        {
            // The text is inset 5 px from the top and bottom of the cell.
            Rectangle layoutRectangle = new Rectangle(e.Bounds.X, e.Bounds.Y + 5, e.Bounds.Width, e.Bounds.Height - 10);
            e.Graphics.DrawString(entry.Hash, SystemFonts.DefaultFont, new SolidBrush(entry.ForeColor), layoutRectangle);
        }
        else
        {
            // Columns from 2 onward map to Details entries starting at index 0. Columns with no
            // matching entry are left blank. The channel offset is 60 - 20 x column, so column 2
            // gets +20, column 3 gets 0 and column 4 gets -20.
            int detailIndex = e.ColumnIndex - 2;
            if (detailIndex < entry.Details.Length)
            {
                DrawTextTags(e, entry.Details[detailIndex], SkiaHelpers.OffsetChannels(headerColor, -e.ColumnIndex * 20 + 60), contrastColor);
            }
        }
    }

    /// <summary>
    /// Draws each non-blank line of the text as its own rounded label, stacked downward from 5 px
    /// below the cell top and 3 px in from the left. Each label is the measured text size plus 2 px
    /// on every side. For example, a 12 px-high line gives a 16 px label, and the next label starts
    /// at 5 + 16 + 3 = 24.
    /// </summary>
    private void DrawTextTags(DrawListViewSubItemEventArgs e, string text, SKColor fullColor, SKColor transparentColor)
    {
        int top = 5;
        int left = 3;
        int inset = 2;
        SolidBrush brush = new SolidBrush(BitmapExtensions.ToColor(fullColor));
        SolidBrush brush2 = new SolidBrush(BitmapExtensions.ToColor(transparentColor));
        Font font = new Font(new FontFamily(StringPool.GetString(313757701)), 7f);
        try
        {
            string[] array = text.Split(new string[1] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string line in array)
            {
                if (string.IsNullOrEmpty(line.Trim()))
                {
                    continue;
                }
                SizeF size = e.Graphics.MeasureString(line, font);
                size.Height += 2 * inset;
                size.Width += 2 * inset;
                RectangleF rect = new RectangleF(e.Bounds.X + left, e.Bounds.Y + top, size.Width, size.Height);
                top += (int)size.Height + 3;
                BitmapExtensions.FillRoundedRect(e.Graphics, brush, rect.X, rect.Y, rect.Width, rect.Height, 2f);
                e.Graphics.DrawString(line, font, brush2, rect.X + inset, rect.Y + inset);
            }
        }
        finally
        {
            font.Dispose();
        }
        brush.Dispose();
        brush2.Dispose();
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

    public bool GetIsVisible()
    {
        return Enabled;
    }

    public void SetIsVisible(bool value)
    {
        Enabled = value;
    }

    public int GetOrder()
    {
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
        return Location.Y;
    }

    /// <summary>
    /// Moves the control vertically and keeps its current X.
    /// </summary>
    public void SetParentId(int value)
    {
        Point location = Location;
        Point location2 = new Point(location.X, value);
        Location = location2;
    }

    public int GetGroupId()
    {
        return Location.X;
    }

    /// <summary>
    /// Moves the control horizontally and keeps its current Y.
    /// </summary>
    public void SetGroupId(int value)
    {
        Point location = Location;
        Point location2 = new Point(value, location.Y);
        Location = location2;
    }

    public int GetStateCode()
    {
        return stateCode;
    }

    public void SetStateCode(int value)
    {
        stateCode = value;
    }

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
