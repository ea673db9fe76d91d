/*
 * Shows a drop-down-list combo box of PlatformBase-derived objects, drawing each entry as a
 * SkiaSharp icon followed by its name. Setting FObjects refills Items together with parallel name
 * and icon lists, which OnDrawItem reads by index. Enter and Leave set a focus flag and raise two
 * private events. The INamedObject methods map onto control properties such as Name, Enabled,
 * Height, Width, Visible, Location and Tag.
 */
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

public sealed class ObjectComboBox<TObject> : ComboBox, ISelectableList<TObject>, INamedObject where TObject : PlatformBase
{
    #region "Focus Event"
    private EventHandler? mLeaveEvent;
    private EventHandler? mEnterEvent;
    private bool mFocused = false;
    /// <summary>
    /// AddClicked subscribes to the handler raised when the control loses focus; AddChanged
    /// subscribes to the one raised when it gains focus.
    /// </summary>
    public void AddClicked(EventHandler value)
    {
        mLeaveEvent += value;
    }
    public void RemoveClicked(EventHandler value)
    {
        mLeaveEvent -= value;
    }
    public void AddChanged(EventHandler value)
    {
        mEnterEvent += value;
    }
    public void RemoveChanged(EventHandler value)
    {
        mEnterEvent -= value;
    }
    /// <summary>
    /// True from Enter until Leave, that is while the control holds focus.
    /// </summary>
    public bool HasChanges()
    {
        return mFocused;
    }
    #endregion
    private string? mLabel;
    private int mStateCode;
    private int mKind;
    private readonly List<SKBitmap> mObjsIcon = new List<SKBitmap>();
    private readonly List<string> mObjsName = new List<string>();
    /// <summary>
    /// Size requested from each object's GetIcon; text placement uses the returned bitmap's actual
    /// width.
    /// </summary>
    private int mIconSize = 16;

    public ObjectComboBox(string name, string? label = "")
    {
        SetName(name);
        SetStateCode(1);
        DropDownStyle = ComboBoxStyle.DropDownList;
        MouseWheel += ToolTipHelper.SuppressMouseWheel;
        // OwnerDrawFixed makes WinForms call OnDrawItem for each entry at a fixed item height.
        DrawMode = DrawMode.OwnerDrawFixed;
        Enter += FComboBox_Enter;
        Leave += FComboBox_Leave;
        if (!string.IsNullOrEmpty(label))
        {
            SetNote(label);
        }
    }

    private void FComboBox_Leave(object? sender, EventArgs e)
    {
        mFocused = false;
        mLeaveEvent?.Invoke(this, System.EventArgs.Empty);
    }

    private void FComboBox_Enter(object? sender, EventArgs e)
    {
        mFocused = true;
        mEnterEvent?.Invoke(this, System.EventArgs.Empty);
    }

    protected override void OnDrawItem(DrawItemEventArgs e)
    {
        e.DrawBackground();
        e.DrawFocusRectangle();
        // WinForms passes -1 when there is no item to draw, leaving only the background and focus
        // rectangle.
        if (e.Index == -1)
            return;
        // An index with no stored name draws only the background, in case Items and mObjsName
        // differ in length.
        if (!ListExtensions.HasIndex(mObjsName, e.Index))
        {
            return;
        }
        int offset = 0;
        // A missing or null icon leaves offset at 0, so the text starts at the left edge.
        if (ListExtensions.HasIndex(mObjsIcon, e.Index) && mObjsIcon[e.Index] != null)
        {
            var bitmap = mObjsIcon[e.Index];
            e.Graphics.DrawImage(BitmapExtensions.SkBitmapToBitmap(bitmap), e.Bounds.Left, e.Bounds.Top);
            offset = bitmap.Width;
        }

        // For example, bounds 200 wide with a 16-pixel icon give text starting at X+16 with width
        // 184.
        Rectangle textBounds = new Rectangle(
            e.Bounds.X + offset,
            e.Bounds.Y,
            e.Bounds.Width - offset,
            e.Bounds.Height
        );
        TextRenderer.DrawText(e.Graphics, mObjsName[e.Index], e.Font, textBounds, e.ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        base.OnDrawItem(e);
    }
    public void AddFinished(EventHandler value)
    {
        base.SelectedIndexChanged += value;
    }
    public void RemoveFinished(EventHandler value)
    {
        base.SelectedIndexChanged -= value;
    }

    TObject ISelectableList<TObject>.FSelectedObject { get => (TObject)SelectedItem; set => SelectedItem = value; }

    public int GetSelectedIndex() => base.SelectedIndex;

    /// <summary>
    /// When the list is empty nothing changes. Any non-negative value is passed straight to
    /// SelectedIndex, which in WinForms throws ArgumentOutOfRangeException at or beyond the item
    /// count.
    /// </summary>
    public void SetSelectedIndex(int value)
    {
        // A negative value leaves the current selection unchanged.
        if (mObjsName.Count > 0 && value >= 0) SelectedIndex = value;
    }

    List<TObject> ISelectableList<TObject>.FObjects
    {
        // Each read builds a new list from Items, skipping any entry that is not a TObject.
        get => base.Items.OfType<TObject>().ToList();
        set
        {
            Items.Clear();
            mObjsIcon.Clear();
            mObjsName.Clear();
            // Null or empty input leaves the box with no items and no selection.
            if (value == null || value.Count == 0)
            {
                return;
            }
            foreach (var obj in value)
            {
                Items.Add(obj);
                mObjsName.Add(obj.GetName());
                var icon = obj.GetIcon(mIconSize);
                // A null icon is stored as is, and OnDrawItem then draws only the name.
                mObjsIcon.Add(icon);
            }
            // Moving the selection from none to index 0 raises SelectedIndexChanged, so handlers
            // added through AddFinished run after each non-empty refill.
            SelectedIndex = 0;
        }
    }

    public void Refresh()
    {
    }
    #region "INamedObject implement"
    /// <summary>
    /// The accessors store state in control properties: visibility in Enabled, order in Height,
    /// depth in Width, lock in Visible, and the parent and group ids in Location Y and X. Setting
    /// one Location coordinate keeps the other.
    /// </summary>
    public string GetName() => Name;
    public void SetName(string value) => Name = value;
    public string? GetNote() => mLabel;
    public void SetNote(string value) => mLabel = value;
    public bool GetIsVisible() => Enabled;
    public void SetIsVisible(bool value) => Enabled = value;
    public int GetOrder() => Height;
    public void SetOrder(int value) => Height = value;
    public int GetDepth() => Width;
    public void SetDepth(int value) => Width = value;
    public bool GetIsLocked() => Visible;
    public void SetIsLocked(bool value) => Visible = value;
    public int GetParentId() => Location.Y;
    public void SetParentId(int value) => Location = new System.Drawing.Point(Location.X, value);
    public int GetGroupId() => Location.X;
    public void SetGroupId(int value) => Location = new System.Drawing.Point(value, Location.Y);
    public int GetStateCode() => mStateCode;
    public void SetStateCode(int value) => mStateCode = value;
    public object GetTag() => Tag;
    public void SetTag(object value) => Tag = value;
    public int GetKind() => mKind;
    public void SetKind(int value) => mKind = value;
    #endregion
}
