/*
 * Adapts a WinForms TextBox to the program's text-box and visual-item interfaces. Many interface
 * accessors map onto existing control properties instead of fields: order is Height, depth is
 * Width, and parent and group ids are Location Y and X. The visible getter reads Enabled and the
 * locked getter reads Visible. Key-up events are turned into an FKey through the cache service and
 * passed to registered handlers as the sender. Most text accessors read and write the same Text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MiteZa.fservices.KeyService;
using SkiaSharp;
using KeyEventArgs = System.Windows.Forms.KeyEventArgs;

public sealed class KeyEventTextBox : System.Windows.Forms.TextBox, TextBox2, IVisualItem, INamedObject
{
    /// <summary>
    /// Backs Locked only; it never touches the control's ReadOnly, so setting Locked alone does not
    /// stop editing.
    /// </summary>
    private bool _readonly;

    /// <summary>
    /// Handlers added by AddKeyCaptured, invoked from OnKeyUp.
    /// </summary>
    private EventHandler _keyup;

    /// <summary>
    /// Backs GetNote and SetNote, not the control Name that SetName writes.
    /// </summary>
    private string _name;

    private int _id;

    private int _kind;

    public KeyEventTextBox(string name, string text)
    {
        SetName(name);
        DisplayText = text;
        SetStateCode(1);
        base.TextAlign = HorizontalAlignment.Left;
        // SetOrder sets Height, so the box starts 30 pixels tall.
        SetOrder(30);
    }

    /// <summary>
    /// Example: with Text "abc" and the caret at 1, inserting "XY" gives "aXYbc" and moves the
    /// caret to 3. The start is saved first because replacing Text resets the selection. Selected
    /// text is kept, not replaced.
    /// </summary>
    public void InsertAtCaret(string text)
    {
        int selectionStart = base.SelectionStart;
        Text = Text.Insert(base.SelectionStart, text);
        Select(selectionStart + text.Length, 0);
    }

    /// <summary>
    /// Disabling blocks input; ReadOnly itself stays unchanged.
    /// </summary>
    public void MakeReadOnly()
    {
        base.Enabled = false;
        BackColor = System.Drawing.Color.LightYellow;
        Locked = true;
    }

    public bool PasswordMasked
    {
        get
        {
            return base.UseSystemPasswordChar;
        }
        set
        {
            base.UseSystemPasswordChar = value;
        }
    }

    public SKColor SkBackColor
    {
        get
        {
            return BitmapExtensions.ToSkColor(BackColor);
        }
        set
        {
            BackColor = BitmapExtensions.ToColor(value);
        }
    }

    public string GetCaption()
    {
        if (Text == null)
        {
            return string.Empty;
        }

        return Text;
    }

    public void SetCaption(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            Text = string.Empty;
        }
        else
        {
            Text = text;
        }
    }

    /// <summary>
    /// Stores the value as text, so GetTag2 returns a string rather than the original object.
    /// </summary>
    public void SetTag2(object val)
    {
        Text = CoreExtensions.ToStringOrEmpty(val);
    }

    public object GetTag2()
    {
        return Text;
    }

    public bool IsMultiline() => Wrapping;
    public void SetMultiline(bool value) => Wrapping = value;
    public string GetText() => Text;
    public void SetText(string text) => Text = text;
    public string GetTitle() => Text;
    public void SetTitle(string text) => Text = text;
    public string GetFileName() => Text;
    public void SetFileName(string text) => Text = text;
    public bool IsEnabled() => Enabled;
    public void SetEnabled(bool value) => Enabled = value;
    public void SetReadOnly(bool value) => ReadOnly = value;
    public void SetVisible(bool value) => Visible = value;

    /// <summary>
    /// Either setter value also sets Height to 100, so turning wrapping off leaves the box 100
    /// pixels tall.
    /// </summary>
    public bool Wrapping
    {
        get
        {
            return Multiline;
        }
        set
        {
            Multiline = value;
            base.Height = 100;
        }
    }

    /// <summary>
    /// Only Vertical counts as enabled; Both or Horizontal reads as false.
    /// </summary>
    public bool ScrollEnabled
    {
        get
        {
            return base.ScrollBars == ScrollBars.Vertical;
        }
        set
        {
            if (value)
            {
                base.ScrollBars = ScrollBars.Vertical;
            }
            else
            {
                base.ScrollBars = ScrollBars.None;
            }
        }
    }

    public string DisplayText
    {
        get
        {
            return Text;
        }
        set
        {
            Text = value;
        }
    }

    public bool Locked
    {
        get
        {
            return _readonly;
        }
        set
        {
            _readonly = value;
        }
    }

    protected override void OnKeyUp(KeyEventArgs e)
    {
        // The KeyCode mask keeps the key alone, and the Modifiers mask keeps the Ctrl, Alt and
        // Shift flags; for example, Ctrl+S gives S plus Control.
        Keys keyData = Keys.KeyCode & e.KeyData;
        Keys keyData2 = Keys.Modifiers & e.KeyData;
        // A modifier key on its own returns early, so neither the handlers nor base.OnKeyUp run
        // and no KeyUp event is raised; Menu is Alt.
        if (e.KeyCode == Keys.ControlKey || e.KeyCode == Keys.LShiftKey || e.KeyCode == Keys.RShiftKey || e.KeyCode == Keys.RControlKey || e.KeyCode == Keys.LControlKey || e.KeyCode == Keys.ShiftKey || e.KeyCode == Keys.Menu)
        {
            return;
        }

        bool control = (keyData2 & Keys.Control) > 0;
        bool alt = (keyData2 & Keys.Alt) > 0;
        bool isShift = (keyData2 & Keys.Shift) > 0;
        FKey fKey = AppBootstrap.GetCacheService().ToFKey((int)keyData, control, alt, isShift, false);
        // Handlers run before base.OnKeyUp, so they see the key before the standard KeyUp event
        // subscribers do.
        this._keyup?.Invoke(fKey, EventArgs.Empty);
        base.OnKeyUp(e);
    }

    /// <summary>
    /// Combining the same handler twice makes it run twice; Delegate.Remove removes only its last
    /// occurrence.
    /// </summary>
    public void AddKeyCaptured(EventHandler keybind)
    {
        this._keyup = (EventHandler)Delegate.Combine(this._keyup, keybind);
    }

    public void RemoveKeyCaptured(EventHandler keybind)
    {
        this._keyup = (EventHandler)Delegate.Remove(this._keyup, keybind);
    }

    /// <summary>
    /// TextChanged also fires for the Text writes made by this class's own setters.
    /// </summary>
    public void AddChanged(EventHandler OnTextChanged)
    {
        base.TextChanged += OnTextChanged;
    }

    public void RemoveChanged(EventHandler dele)
    {
        base.TextChanged -= dele;
    }

    public string GetName()
    {
        return base.Name;
    }

    public void SetName(string name)
    {
        base.Name = name;
    }

    public string GetNote()
    {
        return _name;
    }

    public void SetNote(string note)
    {
        _name = note;
    }

    /// <summary>
    /// Reads Enabled, not Visible, as the visible flag.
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

    /// <summary>
    /// Reads Visible as the locked flag.
    /// </summary>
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

    /// <summary>
    /// Only Y changes; X is kept.
    /// </summary>
    public void SetParentId(int value)
    {
        Point location = base.Location;
        base.Location = new Point(location.X, value);
    }

    public int GetGroupId()
    {
        return base.Location.X;
    }

    /// <summary>
    /// Only X changes; Y is kept.
    /// </summary>
    public void SetGroupId(int value)
    {
        Point location = base.Location;
        base.Location = new Point(value, location.Y);
    }

    /// <summary>
    /// Plain stored number, set to 1 by the constructor.
    /// </summary>
    public int GetStateCode()
    {
        return _id;
    }

    public void SetStateCode(int value)
    {
        _id = value;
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
        return _kind;
    }

    public void SetKind(int value)
    {
        _kind = value;
    }
}
