/*
 * A WinForms list shows large-icon thumbnails converted from SkiaSharp bitmaps, with an arbitrary
 * tag on each item. ShowMessage appends an image and its item. ClearItems empties both and
 * disposes the converted images. A double-click raises the itemActivated handlers with the hit
 * item's tag as sender, and AddFinished forwards SelectedIndexChanged. GetResults collects the
 * tags of the selected items. The remaining accessors map interface members onto control
 * properties: Enabled, Visible, Height, Width and the Location coordinates.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SkiaSharp;

public sealed class ThumbnailListView : ListView, IMessageBox, INamedObject
{
    /// <summary>
    /// Serves as LargeImageList, so each item's ImageIndex points into this list.
    /// </summary>
    private ImageList imageList;
    /// <summary>
    /// Keeps the converted images so ClearItems can dispose them once the list is emptied.
    /// </summary>
    private readonly List<Image> thumbnails = new List<Image>();
    private EventHandler itemActivated;
    private string note;
    private int stateCode;
    private int kind;

    /// <summary>
    /// imgSize sets both sides of every thumbnail, so 96 gives 96x96. The control gets a fresh Guid
    /// as its name, a state code of 1 and multi-select on.
    /// </summary>
    public ThumbnailListView(int imgSize)
    {
        imageList = new ImageList();
        imageList.ImageSize = new Size(imgSize, imgSize);
        imageList.ColorDepth = ColorDepth.Depth24Bit;
        LargeImageList = imageList;
        Name = Guid.NewGuid().ToString();
        SetStateCode(1);
        FullRowSelect = false;
        AutoSize = true;
        SetAutoSizeMode(AutoSizeMode.GrowAndShrink);
        Dock = DockStyle.Fill;
        View = View.LargeIcon;
        ShowItemToolTips = true;
        MultiSelect = true;
        Cursor = Cursors.Hand;
    }

    /// <summary>
    /// Tags come back in SelectedItems order. The result is an empty list when nothing is selected,
    /// and entries are null for items added without a tag.
    /// </summary>
    public List<object> GetResults()
    {
        var datas = new List<object>();
        foreach (ListViewItem item in SelectedItems)
        {
            datas.Add(item.Tag);
        }

        return datas;
    }

    /// <summary>
    /// A double-click on empty space hits no item and raises nothing; the base handler runs in both
    /// cases.
    /// </summary>
    protected override void OnMouseDoubleClick(MouseEventArgs e)
    {
        var info = HitTest(e.X, e.Y);
        if (info.Item != null)
        {
            itemActivated?.Invoke(info.Item.Tag, EventArgs.Empty);
        }

        base.OnMouseDoubleClick(e);
    }

    /// <summary>
    /// Adds without a lock: it combines with a snapshot and swaps it in only if the field still
    /// holds that snapshot, otherwise it retries with the newer value.
    /// </summary>
    public void AddProgressChanged(EventHandler value)
    {
        EventHandler handler = itemActivated;
        EventHandler comparand;

        do
        {
            comparand = handler;
            EventHandler incoming = (EventHandler)Delegate.Combine(comparand, value);
            handler = System.Threading.Interlocked.CompareExchange(ref itemActivated, incoming, comparand);
        } while (handler != comparand);
    }

    /// <summary>
    /// Same retry loop as adding; removing a handler that was never added leaves the delegate as it
    /// was.
    /// </summary>
    public void RemoveProgressChanged(EventHandler value)
    {
        EventHandler handler = itemActivated;
        EventHandler comparand;

        do
        {
            comparand = handler;
            EventHandler removal = (EventHandler)Delegate.Remove(comparand, value);
            handler = System.Threading.Interlocked.CompareExchange(ref itemActivated, removal, comparand);
        } while (handler != comparand);
    }

    public void AddFinished(EventHandler value)
    {
        SelectedIndexChanged += value;
    }

    public void RemoveFinished(EventHandler value)
    {
        SelectedIndexChanged -= value;
    }

    public void ShowMessage(string key, SKBitmap bitmap, string tooltip = null, object tag = null)
    {
        // Each thumbnail is appended to the shared ImageList; ClearItems removes and disposes
        // them, so image indexes restart from zero.
        Image thumbnail = BitmapExtensions.SkBitmapToBitmap(bitmap);
        thumbnails.Add(thumbnail);
        imageList.Images.Add(thumbnail);
        var item = new ListViewItem();
        // The new image is last in the ImageList, so the third thumbnail added after a clear gets
        // index 2.
        item.ImageIndex = imageList.Images.Count - 1;
        item.Text = key;
        item.ToolTipText = tooltip;
        item.Tag = tag;
        Items.Add(item);
    }

    /// <summary>
    /// Items go first, then the ImageList entries, and only then are the images themselves disposed
    /// and forgotten.
    /// </summary>
    public void ClearItems()
    {
        Items.Clear();
        imageList.Images.Clear();
        foreach (Image thumbnail in thumbnails)
        {
            thumbnail.Dispose();
        }

        thumbnails.Clear();
    }

    /// <summary>
    /// Reports and sets MultiSelect.
    /// </summary>
    public bool CanExecute()
    {
        return MultiSelect;
    }

    public void SetCanExecute(bool value)
    {
        MultiSelect = value;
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

    /// <summary>
    /// Order and depth read and write Height and Width.
    /// </summary>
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
    /// Location is a Point struct copy, so a new Point keeps X and replaces Y; SetGroupId does the
    /// same for X.
    /// </summary>
    public void SetParentId(int value)
    {
        var point = Location;
        var locationY = new Point(point.X, value);
        Location = locationY;
    }

    public int GetGroupId()
    {
        return Location.X;
    }

    public void SetGroupId(int value)
    {
        var point = Location;
        var locationX = new Point(value, point.Y);
        Location = locationX;
    }

    /// <summary>
    /// Starts at 1 from the constructor.
    /// </summary>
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
