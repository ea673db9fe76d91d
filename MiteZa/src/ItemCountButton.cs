/*
 * A WinForms control that pairs a wide button with a small status picture and shows one of three
 * states: a flag-driven read-only state, a count of the items held, or an empty state. The
 * constructor sets up the list and builds the child controls before it wires the clicks and loads
 * the icons. UpdateDisplay redraws the text and the picture from the flag and the list count.
 * Button and picture clicks raise one of four handler lists, chosen by the flag, and a picture
 * click in the normal state also empties the list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
public sealed class ItemCountButton<T> : UserControl, IItemList<T>, INamedObject
{
    private string label;
    private string description;
    /// <summary>
    /// Held by reference from SetItems. Reset and the picture click clear this same list object, so
    /// a list passed in is emptied in place.
    /// </summary>
    private List<T> items;
    /// <summary>
    /// Decides which state UpdateDisplay shows and which event each click raises. It changes only
    /// through SetIsReadOnly, which also redraws.
    /// </summary>
    private bool isReadOnly;
    /// <summary>
    /// Loaded once in the constructor: the picture icon for the item state, the picture icon for
    /// the flag state, and the fixed button image.
    /// </summary>
    private Bitmap itemsIcon;
    private Bitmap readOnlyIcon;
    private Bitmap buttonIcon;
    private Button button;
    private PictureBox statusPicture;
    /// <summary>
    /// Raised by the clicks. Each is null until a handler is added, and each changes only through
    /// the Add and Remove methods below.
    /// </summary>
    private EventHandler validated;
    private EventHandler closed;
    private EventHandler itemsChanged;
    private EventHandler selectionMade;
    private string note;
    private int stateCode;
    private int kind;
    public ItemCountButton(string label, string description)
    {
        SetLabel(label);
        SetDescription(description);
        // The list exists before any display code runs, since UpdateDisplay reads its count.
        SetItems(new List<T>());
        // Must run before the Click wiring below, because button and statusPicture are created
        // there.
        InitializeComponent();
        // In the flag state this raises validated with the button as sender; otherwise it raises
        // itemsChanged with this control as sender. The list itself is not touched.
        button.Click += delegate (object sender, EventArgs e)
        {
            if (isReadOnly)
            {
                this.validated?.Invoke(sender, EventArgs.Empty);
            }
            else
            {
                itemsChanged?.Invoke(this, EventArgs.Empty);
            }
        };
        statusPicture.Click += OnStatusPictureClick;
        itemsIcon = BitmapExtensions.SkBitmapToBitmap(IconCache.GetIcon(typeof(FrameDecoration), null));
        readOnlyIcon = BitmapExtensions.SkBitmapToBitmap(IconCache.GetIcon(typeof(CrossGuidePainter), null));
        buttonIcon = BitmapExtensions.SkBitmapToBitmap(IconCache.GetIcon(typeof(OffsetMarkerDrawing), null));
        // Runs last because it assigns the icons loaded just above.
        UpdateDisplay();
    }

    public string GetLabel()
    {
        return label;
    }

    public void SetLabel(string value)
    {
        label = value;
    }

    public string GetDescription()
    {
        return description;
    }

    public void SetDescription(string value)
    {
        description = value;
    }

    public List<T> GetItems()
    {
        return items;
    }

    /// <summary>
    /// Stores the reference without copying it and without redrawing, so the text stays as it was
    /// until SetIsReadOnly, Reset or a picture click calls UpdateDisplay.
    /// </summary>
    public void SetItems(List<T> value)
    {
        items = value;
    }

    /// <summary>
    /// Returns the flag as set by SetIsReadOnly.
    /// </summary>
    public bool IsValid()
    {
        return isReadOnly;
    }

    /// <summary>
    /// The flag state takes priority over the count, so with the flag set the text is a fixed
    /// resource even when items are held. Otherwise, with 3 items, the text is "3" followed by a
    /// pooled separator and a resource string, and the item icon shows. With 0 items the picture is
    /// hidden.
    /// </summary>
    private void UpdateDisplay()
    {
        button.ImageAlign = ContentAlignment.MiddleLeft;
        button.Image = buttonIcon;
        if (isReadOnly)
        {
            button.Text = ResourceStrings.GetText104();
            statusPicture.Image = readOnlyIcon;
            statusPicture.Visible = true;
        }
        else if (GetItems().Count > 0)
        {
            button.Text = GetItems().Count + StringPool.GetString(313760837) + ResourceStrings.ResourceString313708541();
            statusPicture.Image = itemsIcon;
            statusPicture.Visible = true;
        }
        else
        {
            button.Text = ResourceStrings.ResourceString313708146();
            statusPicture.Visible = false;
        }
    }

    /// <summary>
    /// In the flag state this raises selectionMade and leaves the list alone. Otherwise it empties
    /// the list, redraws to the empty state and then raises closed, so handlers of closed already
    /// see a count of zero.
    /// </summary>
    private void OnStatusPictureClick(object sender, EventArgs e)
    {
        if (isReadOnly)
        {
            selectionMade?.Invoke(sender, EventArgs.Empty);
            return;
        }
        GetItems().Clear();
        UpdateDisplay();
        closed?.Invoke(this, EventArgs.Empty);
    }

    public void SetIsReadOnly(bool value)
    {
        isReadOnly = value;
        UpdateDisplay();
    }

    /// <summary>
    /// Empties the list and redraws without raising any event, unlike the picture click.
    /// </summary>
    public void Reset()
    {
        GetItems().Clear();
        UpdateDisplay();
    }

    /// <summary>
    /// Creates the two children with layout suspended. The button stretches with the control's
    /// width, while the 16x16 picture sits at x 229, past the button's 220-pixel width, inside the
    /// 251-pixel control.
    /// </summary>
    private void InitializeComponent()
    {
        button = new Button();
        statusPicture = new PictureBox();
        ((System.ComponentModel.ISupportInitialize)statusPicture).BeginInit();
        SuspendLayout();
        base.Margin = new Padding(2, 3, 3, 3);
        button.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        button.Location = new Point(0, 3);
        button.Name = StringPool.GetString(313525802);
        button.Size = new Size(220, 26);
        button.TabIndex = 0;
        button.Text = StringPool.GetString(313525802);
        button.UseVisualStyleBackColor = true;
        statusPicture.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
        statusPicture.Location = new Point(229, 7);
        statusPicture.Name = StringPool.GetString(313525519);
        statusPicture.Size = new Size(16, 16);
        statusPicture.MinimumSize = new Size(16, 16);
        statusPicture.TabIndex = 1;
        statusPicture.TabStop = false;
        statusPicture.SizeMode = PictureBoxSizeMode.AutoSize;
        base.AutoScaleDimensions = new System.Drawing.SizeF(7f, 15f);
        base.AutoScaleMode = AutoScaleMode.Font;
        base.Controls.Add(statusPicture);
        base.Controls.Add(button);
        base.Name = StringPool.GetString(313525788);
        base.Size = new Size(251, 31);
        ((System.ComponentModel.ISupportInitialize)statusPicture).EndInit();
        ResumeLayout(false);
    }

    /// <summary>
    /// True once the list holds at least one item. It does not read the isReadOnly flag, which
    /// IsValid returns.
    /// </summary>
    public bool GetIsReadOnly()
    {
        return GetItems().Count > 0;
    }

    /// <summary>
    /// Adds a handler without a lock. It combines the current list with value and swaps the result
    /// in only if the field still holds the list it read, retrying when another thread changed the
    /// field in between. The other Add and Remove methods repeat this loop for their own field.
    /// </summary>
    public void AddValidated(EventHandler value)
    {
        EventHandler eventHandler = validated;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            EventHandler value2 = (EventHandler)System.Delegate.Combine(eventHandler2, value);
            // CompareExchange returns the field's prior content, and a match with the list read
            // means the swap took effect.
            eventHandler = System.Threading.Interlocked.CompareExchange(ref validated, value2, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }

    /// <summary>
    /// Removing a handler that is not in the list leaves the list unchanged, and removing the last
    /// one sets the field back to null.
    /// </summary>
    public void RemoveValidated(EventHandler value)
    {
        EventHandler eventHandler = validated;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            EventHandler value2 = (EventHandler)System.Delegate.Remove(eventHandler2, value);
            eventHandler = System.Threading.Interlocked.CompareExchange(ref validated, value2, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }

    public void AddClosed(EventHandler value)
    {
        EventHandler eventHandler = closed;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            EventHandler value2 = (EventHandler)System.Delegate.Combine(eventHandler2, value);
            eventHandler = System.Threading.Interlocked.CompareExchange(ref closed, value2, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }

    public void RemoveClosed(EventHandler value)
    {
        EventHandler eventHandler = closed;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            EventHandler value2 = (EventHandler)System.Delegate.Remove(eventHandler2, value);
            eventHandler = System.Threading.Interlocked.CompareExchange(ref closed, value2, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }

    public void AddItemsChanged(EventHandler value)
    {
        EventHandler eventHandler = itemsChanged;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            EventHandler value2 = (EventHandler)System.Delegate.Combine(eventHandler2, value);
            eventHandler = System.Threading.Interlocked.CompareExchange(ref itemsChanged, value2, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }

    public void RemoveItemsChanged(EventHandler value)
    {
        EventHandler eventHandler = itemsChanged;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            EventHandler value2 = (EventHandler)System.Delegate.Remove(eventHandler2, value);
            eventHandler = System.Threading.Interlocked.CompareExchange(ref itemsChanged, value2, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }

    public void AddSelectionMade(EventHandler value)
    {
        EventHandler eventHandler = selectionMade;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            EventHandler value2 = (EventHandler)System.Delegate.Combine(eventHandler2, value);
            eventHandler = System.Threading.Interlocked.CompareExchange(ref selectionMade, value2, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }

    public void RemoveSelectionMade(EventHandler value)
    {
        EventHandler eventHandler = selectionMade;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            EventHandler value2 = (EventHandler)System.Delegate.Remove(eventHandler2, value);
            eventHandler = System.Threading.Interlocked.CompareExchange(ref selectionMade, value2, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }

    public string GetName()
    {
        return base.Name;
    }

    public void SetName(string value)
    {
        base.Name = value;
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
    /// These members map onto the control itself: IsVisible onto Enabled, Order onto Height, Depth
    /// onto Width, IsLocked onto Visible, ParentId onto Location.Y and GroupId onto Location.X.
    /// </summary>
    public bool GetIsVisible()
    {
        return base.Enabled;
    }

    public void SetIsVisible(bool value)
    {
        base.Enabled = value;
    }

    public int GetOrder()
    {
        return base.Height;
    }

    public void SetOrder(int value)
    {
        base.Height = value;
    }

    public int GetDepth()
    {
        return base.Width;
    }

    public void SetDepth(int value)
    {
        base.Width = value;
    }

    public bool GetIsLocked()
    {
        return base.Visible;
    }

    public void SetIsLocked(bool value)
    {
        base.Visible = value;
    }

    public int GetParentId()
    {
        return base.Location.Y;
    }

    public void SetParentId(int value)
    {
        // Builds a new Point that keeps the current X, since Location returns a struct copy and
        // one coordinate cannot be set on it alone.
        base.Location = new Point(base.Location.X, value);
    }

    public int GetGroupId()
    {
        return base.Location.X;
    }

    public void SetGroupId(int value)
    {
        base.Location = new Point(value, base.Location.Y);
    }

    /// <summary>
    /// stateCode, kind and note are only stored and returned; nothing in this control reads them.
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
        return base.Tag;
    }

    public void SetTag(object value)
    {
        base.Tag = value;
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
