/*
 * A WinForms check box that exposes its state and layout through generic getter and setter pairs
 * and tracks whether the pointer is over it. Selection is the Checked state, so GetIsSelected,
 * GetCaption and GetTag2 all read the same flag, and selection handlers attach straight to
 * CheckedChanged. Mouse enter and leave are caught by private handlers. Each handler records the
 * hover state in a field and then fires a delegate list kept in a private field. Callers fill
 * those lists through the lock-free add and remove methods.
 */
using SkiaSharp;
using System;
using System.Drawing;
using System.Windows.Forms;

public sealed class HoverCheckBox : CheckBox, IPreviewItem, IVisualItem, INamedObject, ToggleOption
{
    /// <summary>
    /// Backing store for Locked; it is read and written only through that property, not by the
    /// constructor's isImageMode argument.
    /// </summary>
    private bool _imageMode;
    /// <summary>
    /// Delegate lists for the add and remove method pairs; each one is replaced as a whole by
    /// compare-and-swap rather than through an event accessor.
    /// </summary>
    private EventHandler _clickEvent;
    private EventHandler _mouseLeaveEvent;
    private EventHandler _mouseEnterEvent;
    /// <summary>
    /// True between a MouseEnter and the following MouseLeave; HasChanges returns it.
    /// </summary>
    private bool _mouseIsOnTheCheckBox;
    private string _tag;
    private int _controllerIdentifier;
    private int _priority;

    public HoverCheckBox(string name, string text, bool isImageMode = false, string tag = "")
    {
        this.Name = name;
        this.Text = text;
        // The isImageMode argument becomes the initial Checked state, so the control starts
        // checked when it is true.
        SetStateCode(1);
        SetIsSelected(isImageMode);
        this.BackColor = Color.Transparent;
        MouseEnter += _MouseEnter;
        MouseLeave += _MouseLeave;
        Disposed += _Disposed;
        // A null or empty tag leaves the note unset, so GetNote then returns null.
        if(!string.IsNullOrEmpty(tag))
        { SetNote(tag);}
    }

    /// <summary>
    /// A null tool tip makes this do nothing, because of the conditional call.
    /// </summary>
    public void ApplyTooltip(ToolTip toolTip, string text) => toolTip?.SetToolTip(this, text);

    private void _Disposed(object? sender, EventArgs e)
    {
    }

    /// <summary>
    /// Hides Control.Refresh: calling it through a HoverCheckBox reference repaints the control,
    /// as a Control reference does.
    /// </summary>
    public new void Refresh()
    {
        base.Refresh();
    }
    public void SetThumbnail(SKBitmap bitmap)
    {
        // The image is placed left of the text and vertically centred, and the SkiaSharp bitmap is
        // converted to a System.Drawing bitmap before it is assigned.
        TextImageRelation = TextImageRelation.ImageBeforeText;
        ImageAlign = ContentAlignment.MiddleLeft;
        base.Image = BitmapExtensions.SkBitmapToBitmap(bitmap);
    }
    public bool GetIsSelected()
    {
        return Checked;
    }

    public void SetIsSelected(bool value)
    {
        this.Checked = value;
    }
    public void AddSelectionChanged(EventHandler clickEvent)
    {
        CheckedChanged += clickEvent;
    }
    public void RemoveSelectionChanged(EventHandler clickEvent) => CheckedChanged -= clickEvent;
    /// <summary>
    /// Has the same effect as AddSelectionChanged, so RemoveSelectionChanged also detaches handlers
    /// added here, since both use CheckedChanged.
    /// </summary>
    public void AddGenericEvent(EventHandler clickEvent)
    {
        CheckedChanged += clickEvent;
    }
    public INamedObject AsView()
    {
        return this;
    }

    public string GetCaption()
    {
        // bool.ToString yields "True" or "False", and SetCaption reads these back because
        // bool.TryParse ignores case.
        return GetIsSelected().ToString();
    }

    public void SetCaption(string v)
    {
        // Text that is not a boolean, such as "yes" or an empty string, leaves the state
        // unchanged.
        if (bool.TryParse(v, out bool r))
        {
            SetIsSelected(r);
        }
    }

    public void SetTag2(object val)
    {
        // Unboxing needs a boxed bool: any other type throws InvalidCastException and null throws
        // NullReferenceException.
        SetIsSelected((bool)val);
    }

    public object GetTag2()
    {
        return GetIsSelected();
    }

    public bool Locked
    {
        get { return _imageMode; }
        set { _imageMode = value; }
    }

    public void AddChanged2(EventHandler clickEvent)
    {
        EventHandler _clearFunction;
        EventHandler _tempFunction;
        // Lock-free add: read the current list, build the combined list, and install it only if
        // the field still holds what was read. If another thread swapped the field in between, the
        // loop retries with the new value, so no concurrent add or remove is lost.
        do
        {
            _clearFunction = _clickEvent;
            EventHandler _value = (EventHandler)Delegate.Combine(_clearFunction, clickEvent);
            _tempFunction = System.Threading.Interlocked.CompareExchange(ref this._clickEvent, _value, _clearFunction);
        } while (_tempFunction != _clearFunction);
    }

    public void RemoveChanged2(EventHandler clickEvent)
    {
        EventHandler _clearFunction;
        EventHandler _deltaFunction;
        do
        {
            _clearFunction = _clickEvent;
            // Delegate.Remove drops the last occurrence of the handler; removing one that is
            // absent leaves the list as it is, and the swap still succeeds.
            EventHandler _value = (EventHandler)Delegate.Remove(_clearFunction, clickEvent);
            _deltaFunction = System.Threading.Interlocked.CompareExchange(ref this._clickEvent, _value, _clearFunction);
        } while (_deltaFunction != _clearFunction);
    }

    /// <summary>
    /// Handlers added here go into the list that _MouseLeave invokes, so they run when the pointer
    /// leaves the control.
    /// </summary>
    public void AddClicked(EventHandler mouseLeaveEvent)
    {
        EventHandler _clearFunction;
        EventHandler _tempFunction;
        do
        {
            _clearFunction = _mouseLeaveEvent;
            EventHandler _value = (EventHandler)Delegate.Combine(_clearFunction, mouseLeaveEvent);
            _tempFunction = System.Threading.Interlocked.CompareExchange(ref this._mouseLeaveEvent, _value, _clearFunction);
        } while (_tempFunction != _clearFunction);
    }

    public void RemoveClicked(EventHandler mouseLeaveEvent)
    {
        EventHandler? _clearFunction;
        EventHandler _deltaFunction;
        do
        {
            _clearFunction = _mouseLeaveEvent;
            EventHandler _value = (EventHandler)Delegate.Remove(_clearFunction, mouseLeaveEvent);
            _deltaFunction = System.Threading.Interlocked.CompareExchange(ref _mouseLeaveEvent, _value, _clearFunction);
        } while (_deltaFunction != _clearFunction);
    }

    /// <summary>
    /// Handlers added here go into the list that _MouseEnter invokes, so they run when the pointer
    /// enters the control.
    /// </summary>
    public void AddChanged(EventHandler mouseEnterEvent)
    {
        EventHandler _clearFunction;
        EventHandler _tempFunction;
        do
        {
            _clearFunction = _mouseEnterEvent;
            EventHandler _value = (EventHandler)Delegate.Combine(_clearFunction, mouseEnterEvent);
            _tempFunction = System.Threading.Interlocked.CompareExchange(ref this._mouseEnterEvent, _value, _clearFunction);
        } while (_tempFunction != _clearFunction);
    }

    public void RemoveChanged(EventHandler mouseEnterEvent)
    {
        EventHandler _clearFunction;
        EventHandler _deltaFunction;
        do
        {
            _clearFunction = _mouseEnterEvent;
            EventHandler _value = (EventHandler)Delegate.Remove(_clearFunction, mouseEnterEvent);
            _deltaFunction = System.Threading.Interlocked.CompareExchange(ref this._mouseEnterEvent, _value, _clearFunction);
        } while (_deltaFunction != _clearFunction);
    }

    private void _MouseLeave(object? sender, EventArgs e)
    {
        // The flag is updated before subscribers run, so a handler that calls HasChanges already
        // sees false.
        _mouseIsOnTheCheckBox = false;
        // Subscribers get this control as the sender and EventArgs.Empty, not the original
        // arguments. The field is read once for the conditional call.
        _mouseLeaveEvent?.Invoke(this, EventArgs.Empty);
    }

    private void _MouseEnter(object? sender, EventArgs e)
    {
        _mouseIsOnTheCheckBox = true;
        _mouseEnterEvent?.Invoke(this, EventArgs.Empty);
    }

    public bool HasChanges()
    {
        return _mouseIsOnTheCheckBox;
    }

    public string GetName()
    {
        return this.Name;
    }

    public void SetName(string name)
    {
        this.Name = name;
    }

    public string GetNote()
    {
        return _tag;
    }

    public void SetNote(string tag)
    {
        _tag = tag;
    }

    /// <summary>
    /// Visibility in this interface maps to Enabled, while GetIsLocked and SetIsLocked map to
    /// Visible.
    /// </summary>
    public bool GetIsVisible()
    {
        return this.Enabled;
    }

    public void SetIsVisible(bool enabled)
    {
        this.Enabled = enabled;
    }

    /// <summary>
    /// Order and depth map to Height and Width, and the parent and group ids map to the Y and X of
    /// Location.
    /// </summary>
    public int GetOrder()
    {
        return this.Height;
    }

    public void SetOrder(int height)
    {
        this.Height = height;
    }

    public int GetDepth()
    {
        return this.Width;
    }

    public void SetDepth(int width)
    {
        this.Width = width;
    }

    public bool GetIsLocked()
    {
        return this.Visible;
    }

    public void SetIsLocked(bool visible)
    {
        this.Visible = visible;
    }

    public int GetParentId()
    {
        return this.Location.Y;
    }

    public void SetParentId(int y)
    {
        // Location is a Point struct, so it is replaced with a new Point that keeps the current X.
        this.Location = new Point(this.Location.X, y);
    }

    public int GetGroupId()
    {
        return this.Location.X;
    }

    public void SetGroupId(int x)
    {
        this.Location = new Point(x, this.Location.Y);
    }

    public int GetStateCode()
    {
        return _controllerIdentifier;
    }

    public void SetStateCode(int identifier)
    {
        _controllerIdentifier = identifier;
    }

    /// <summary>
    /// This is Control.Tag, which is separate from the note string kept in _tag.
    /// </summary>
    public object GetTag()
    {
        return this.Tag;
    }

    public void SetTag(object structure)
    {
        this.Tag = structure;
    }

    public int GetKind()
    {
        return _priority;
    }

    public void SetKind(int priority)
    {
        _priority = priority;
    }
}
