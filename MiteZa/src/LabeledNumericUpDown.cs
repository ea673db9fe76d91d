using System;
using SkiaSharp;
using System.ComponentModel;
using System.Windows.Forms;

public sealed class LabeledNumericUpDown : UserControl, NumericInput, IVisualItem, INamedObject, NumericEditor
{
    #region fields

    private EventHandler _valueChanged;
    private EventHandler _focusGained;
    private bool _hasFocus;
    private bool _locked;
    IContainer components = null;
    private Label _label;
    private NumericUpDown _numericUpDown;
    private string _note;
    private int _stateCode;
    private int _kind;
    
    #endregion




    public LabeledNumericUpDown()
    {
        InitializeComponent();
    }
    
    public LabeledNumericUpDown(string name, float sliderValue = 1f, float sliderMinimum = 0f, float sliderMaximum = 5f, float sliderIncrement = 3f, string text = "-", string toolTip = "")
    {
        InitializeComponent();
        SetName(name);
        _numericUpDown.TextAlign = HorizontalAlignment.Right;
        // Limits are set before the value so set_Value clamps against the final range and not the
        // designer defaults.
        set_Minimum(sliderMinimum);
        set_Maximum(sliderMaximum);
        set_Value(sliderValue);
        this.BackColor = System.Drawing.Color.Transparent;
        set_Increment(sliderIncrement);
        // Three decimals is the default. The app setting replaces it only when settings exist and
        // the override flag is on.
        set_DecimalPlaces(3);
        if (PrintSession.GetAppSettings() != null)
        {
            if (PrintSession.GetAppSettings().NumericInputDecimalsOverride)
            {
                set_DecimalPlaces(PrintSession.GetAppSettings().NumericInputDecimals);
            }
        }
        
        
        
        // Null text still concatenates. The check below tests the caller's text, not the combined
        // label.
        set_LabelText(StringPool.GetString(313759784) + text + StringPool.GetString(313762152));
        // With no unit text the label is cleared, and the field takes its space: 40 px wider and
        // stretching with the control.
        if (String.IsNullOrEmpty(text))
        {
            set_LabelText(string.Empty);
            _numericUpDown.Width += 40;
            _numericUpDown.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        }
        else if (text.Length >= 4)
        {
            _numericUpDown.Width -= 20;
            _label.Left -= 20;
            _label.Width += 20;
        }
        
        Enter += OnEnter;
        Leave += OnLeave;
        _numericUpDown.MouseWheel += ToolTipHelper.SuppressMouseWheel;
        if (!String.IsNullOrEmpty(toolTip))
        {
            SetNote(toolTip);
        }
        
        Disposed += OnDisposed;
    }
    
    /// <summary>
    /// Dispose of the helper via an external method
    /// </summary>
    public new void Refresh()
    {
        this.Dispose(true);
    }
    
    /// <summary>
    /// Event Handler to execute code when this control is disposed
    /// </summary>
    /// <param name="_s"></param>
    /// <param name="_e"></param>
    private void OnDisposed(object _s, EventArgs _e)
    {
    }
    
    /// <summary>
    /// Assigns ToolTip to the matching inner controls
    /// </summary>
    /// <param name="toolTip"></param>
    /// <param name="text"></param>
    public void ApplyTooltip(ToolTip toolTip, string text) => SetToolTipForChildren(toolTip, text);

    public void SetToolTipForChildren(ToolTip toolTip, string text)
    {
        object tb = null;
        foreach ( Object c in _numericUpDown.Controls )
        {
            tb = c;
            // Only inner children whose runtime type name matches the pooled string receive the
            // tooltip. Others are passed over.
            if ( !tb.GetType().Name.Equals(StringPool.GetString(313525868)) ) continue;
            toolTip.SetToolTip((Control)tb, text);
        }
    }

    public void SetColor(SKColor color)
    {
        // The field shows a lighter shade of the given colour, not the colour itself.
        this._numericUpDown.BackColor = BitmapExtensions.ToColor(SkiaHelpers.Lighten(color, 0.8f));
    }
    
   
    
    /// <summary>
    /// Set the whole Width of this Control
    /// </summary>
    /// <param name="__v"></param>
    /// 
    public void ResizeLayout(int __v)
    {
        // Above 190 px, a little wider than the 191 px design width, the label grows with the
        // control and the field keeps its width at the left.
        if (__v > 190)
        {
            _label.AutoSize = true;
            _label.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            _numericUpDown.Anchor = AnchorStyles.Top | AnchorStyles.Left;
        }
        this.Width = __v;
    }

    /// <summary>
    /// Get this value of the Value 
    /// </summary>
    /// <returns>Value</returns>
    public string GetCaption()
    {
        // Float ToString uses the current culture and ignores DecimalPlaces, so the text can show
        // more digits than the field.
        return (get_Value()).ToString();
    }
    
    /// <summary>
    /// Set this value from a string type
    /// </summary>
    /// <param name="__v"></param>
    public void SetCaption(string __v)
    {
        float fv = 0;
        // Unparsable text leaves the value unchanged. Parsing follows the current culture's
        // decimal separator.
        if (float.TryParse(__v, out fv))
            set_Value(fv);
    }

    /// <summary>
    /// Set this value to this object
    /// </summary>
    /// <param name="c">float</param>
    public void SetTag2(object c)
    {
        // Unboxing needs a boxed float exactly. A boxed double, decimal or int throws
        // InvalidCastException.
        set_Value((float)c);
    }

  
    /// <summary>
    /// Obtain this value of this control as an object
    /// </summary>
    /// <returns>Value</returns>
    public object GetTag2()
    {
        return get_Value();
    }
    
    /// <summary>
    /// Get this value From the <see cref="_numericUpDown"/>NumericUpDownControl
    /// </summary>
    /// <returns>Value</returns>
    public float get_Value()
    {
        // Decimal to float can round values with many significant digits.
        return (float)_numericUpDown.Value;
    }

    /// <summary>
    /// Set a Specific Value to this Control
    /// </summary>
    /// <param name="value"></param>

    public void set_Value(float value)
    {
        // Casting to decimal throws OverflowException for NaN, infinity or magnitudes beyond
        // decimal's range, so those never reach the clamp.
        decimal _v = (decimal)value;
        
        // NumericUpDown.Value throws ArgumentOutOfRangeException outside Minimum..Maximum, so the
        // value is clamped first. With limits 0..5, 7.5 is stored as 5 and -2 as 0.
        if (_v > _numericUpDown.Maximum)
            _v = _numericUpDown.Maximum;
        if (_v < _numericUpDown.Minimum)
            _v = _numericUpDown.Minimum;
        
        _numericUpDown.Value = _v;
    }

    /// <summary>
    /// Handlers added here go into _valueChanged, which OnLeave raises. The compare-exchange loop
    /// retries if another thread swapped the delegate between the read and the write, so no handler
    /// is lost.
    /// </summary>
    public void AddValueCommitted(EventHandler value)
    {
        EventHandler handler = _valueChanged;
        EventHandler handler2;
        do
        {
            handler2 = handler;
            EventHandler value2 = (EventHandler)Delegate.Combine(handler2, value);
            handler = System.Threading.Interlocked.CompareExchange(ref _valueChanged, value2, handler2);
        } while ((object)handler != handler2);
    }

    public void RemoveFocusLost(EventHandler value)
    {
        EventHandler handler = _valueChanged;
        EventHandler handler2;
        do
        {
            handler2 = handler;
            // Removing a handler that was never added leaves the list unchanged.
            EventHandler value2 = (EventHandler)Delegate.Remove(handler2, value);
            handler = System.Threading.Interlocked.CompareExchange(ref _valueChanged, value2, handler2);
        } while ((object)handler != handler2);
    }
  

    public void AddClicked(EventHandler value)
    {
        EventHandler EnterEvent = _focusGained;
        EventHandler handler;
        do
        {
            handler = EnterEvent;
            EventHandler value2 = (EventHandler)Delegate.Combine(handler, value);
            EnterEvent = System.Threading.Interlocked.CompareExchange(ref _focusGained, value2, handler);
        }
        while ((object)EnterEvent != handler);
    }

    public void RemoveFocusGained(EventHandler value)
    {
        EventHandler EnterEvent = _focusGained;
        EventHandler handler;
        do
        {
            handler = EnterEvent;
            EventHandler value2 = (EventHandler)Delegate.Remove(handler, value);
            EnterEvent = System.Threading.Interlocked.CompareExchange(ref _focusGained, value2, handler);
        }
        while ((object)EnterEvent != handler);
    }

    public bool HasChanges()
    {
        return _hasFocus;
    }

    /// <summary>
    /// The flag is cleared before handlers run, so they already see the control as unfocused.
    /// </summary>
    private void OnLeave(object sender, EventArgs e)
    {
        _hasFocus = false;
        // The field is read once, so a handler removed concurrently cannot turn it null mid-call.
        _valueChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Enter is raised on this control whenever focus moves into the inner field. The flag is set
    /// before the handlers run.
    /// </summary>
    private void OnEnter(object sender, EventArgs e)
    {
        _hasFocus = true;
        _focusGained?.Invoke(this, EventArgs.Empty);
    }

 
    public float GetMinimum()
    {
        return (float)_numericUpDown.Minimum;
    }

    public void set_Minimum(float __v)
    {
        this._numericUpDown.Minimum = (decimal)__v;
    }

  
    public float GetMaximum()
    {
        return (float)_numericUpDown.Maximum;
    }

    
    public void set_Maximum(float __v)
    {
        this._numericUpDown.Maximum = (decimal)__v;
    }

   
    
    
    public float GetIncrement()
    {
        return (float)_numericUpDown.Increment;
    }

    public void set_Increment(float __v)
    {
        this._numericUpDown.Increment = (decimal)__v;
    }

    
    public int GetDecimals()
    {
        return _numericUpDown.DecimalPlaces;
    }

    public void set_DecimalPlaces(int __v)
    {
        this._numericUpDown.DecimalPlaces = __v;
    }

    public string GetUnit()
    {
        return _label.Text;
    }

    public void set_LabelText(string __v)
    {
        this._label.Text = __v;
    }

    
    /// <summary>
    /// Register Events for this Control
    /// Such As OnClick Events or OnValueChanged Events
    /// </summary>
    /// <param name="__v"></param>
    public void AddValueChangedHandler(EventHandler __v)
    {
        // These handlers attach to the inner NumericUpDown, so the sender is that control, not
        // this one. They fire on every change, including clamping in set_Value.
        this._numericUpDown.ValueChanged += __v;
    }

    /// <summary>
    /// Register Events for this Control
    /// Such As OnClick Events or OnValueChanged Events
    /// </summary>
    /// <param name="_e"></param>
    public void UnsubscribeInnerValueChanged(EventHandler _e)
    {
        this._numericUpDown.ValueChanged -= _e;
    }
    
    

    /// <summary>
    /// The flag is only stored. Nothing in this class reads it beyond the getter.
    /// </summary>
    public bool Locked
    {
        get { return _locked; }
        set { this._locked = value; }
    }

    protected override void Dispose(bool disposing)
    {
        // components stays null unless something assigns it, so it is disposed only when present.
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
    private void InitializeComponent()
    {
        _label = new Label();
        _numericUpDown = new NumericUpDown();
        ((ISupportInitialize)_numericUpDown).BeginInit();
        SuspendLayout();
        // 
        // label1
        // 
        _label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
        _label.Location = new System.Drawing.Point(148, 5);
        _label.Name = StringPool.GetString(313525853);
        _label.Size = new System.Drawing.Size(38, 15);
        _label.TabIndex = 0;
        _label.Text = StringPool.GetString(313525853);
        _label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // numericUpDown
        // 
        _numericUpDown.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        _numericUpDown.BackColor = System.Drawing.SystemColors.Window;
        _numericUpDown.Location = new System.Drawing.Point(0, 1);
        _numericUpDown.Name = StringPool.GetString(313525838);
        _numericUpDown.Size = new System.Drawing.Size(144, 23);
        _numericUpDown.TabIndex = 1;
        // 
        // control
        // 
        AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(_numericUpDown);
        Controls.Add(_label);
        Name = StringPool.GetString(313525819);
        Size = new System.Drawing.Size(191, 25);
        ((ISupportInitialize)_numericUpDown).EndInit();
        ResumeLayout(false);
    }

    /// <summary>
    /// Gets the Name of this Control
    /// </summary>
    /// <returns>Name</returns>
    public string GetName()
    {
        return this.Name;
    }

    /// <summary>
    /// Sets the Name of this Control
    /// </summary>
    /// <param name="__v"></param>
    public void SetName(string __v)
    {
        this.Name = __v;
    }

    /// <summary>
    /// Get Text Property Saved in HelperToolTip
    /// </summary>
    /// <returns></returns>
    public string GetNote()
    {
        return _note;
    }

    /// <summary>
    /// Set the Text Property Saved in HelperToolTip
    /// </summary>
    /// <param name="__v"></param>
    public void SetNote(string __v)
    {
        _note = __v;
    }

    /// <summary>
    /// Gets wether this Control is enabled or not
    /// </summary>
    /// <returns>True if it IS, False if it ISN"T</returns>
    public bool GetIsVisible()
    {
        return this.Enabled;
    }

    /// <summary>
    /// Set wether this Control is enabled or not
    /// </summary>
    /// <param name="__v"></param>
    public void SetIsVisible(bool __v)
    {
        this.Enabled = __v;
    }

    /// <summary>
    /// Gets the Height of this Control
    /// </summary>
    /// <returns></returns>
    public int GetOrder()
    {
        return this.Height;
    }

    /// <summary>
    /// Sets the Height of this Control
    /// </summary>
    /// <param name="__v"></param>
    public void SetOrder(int __v)
    {
        this.Height = __v;
    }
    /// <summary>
    /// Gets the Width of this Control
    /// </summary>
    /// <returns>Value</returns>
    public int GetDepth()
    {
        return this.Width;
    }

    /// <summary>
    /// Sets the Width of this Control
    /// </summary>
    /// <param name="__v"></param>
    public void SetDepth(int __v)
    {
        this.Width = __v;
    }


    /// <summary>
    /// Gets wether this CTrlBase is visible or not
    /// </summary>
    /// <returns>True if it IS, False if it ISN"T</returns>
    public bool GetIsLocked()
    {
        return this.Visible;
    }

    /// <summary>
    /// Set wether this Ctrl Base is visible or not
    /// </summary>
    /// <param name="__v"></param>
    public void SetIsLocked(bool __v)
    {
        this.Visible = __v;
    }

    /// <summary>
    /// Gets the Location Y of this CTrlBase
    /// </summary>
    /// <returns>Value</returns>
    public int GetParentId()
    {
        return this.Location.Y;
    }

    /// <summary>
    /// Sets the Location of the CtrlBase from a Y Integer
    /// </summary>
    /// <param name="__v"></param>
    public void SetParentId(int __v)
    {
        this.Location = new System.Drawing.Point(this.Location.X, __v);
    }

    /// <summary>
    /// Gets the Location X of this CtrlBase
    /// </summary>
    /// <returns>Value</returns>
    public int GetGroupId()
    {
        return this.Location.X;
    }

    /// <summary>
    /// Sets the Location of the CtrlBase from a X Integer
    /// </summary>
    /// <param name="__v"></param>
    public void SetGroupId(int __v)
    {
        this.Location = new System.Drawing.Point(__v, this.Location.Y);
    }

  
    /// <summary>
    /// Gets the stored state code
    /// </summary>
    /// <returns>Value</returns>
    public int GetStateCode()
    {
        return _stateCode;
    }

    /// <summary>
    /// Sets the stored state code
    /// </summary>
    /// <param name="__v"></param>
    public void SetStateCode(int __v)
    {
        this._stateCode = __v;
    }


    /// <summary>
    /// Gets the Object Tag
    /// </summary>
    /// <returns></returns>
    public object GetTag()
    {
        return base.Tag;
    }
    /// <summary>
    /// Sets the Object Tag
    /// </summary>
    /// <param name="__v"></param>
    public void SetTag(object __v)
    {
        base.Tag = __v;
    }

    /// <summary>
    /// Gets the stored kind value
    /// </summary>
    /// <returns>Value</returns>
    public int GetKind()
    {
        return _kind;
    }

    /// <summary>
    /// Sets the stored kind value
    /// </summary>
    /// <param name="__v"></param>
    public void SetKind(int __v)
    {
        this._kind = __v;
    }

    public float GetValue() => get_Value();
    public float FloatValue { get => get_Value(); set => set_Value(value); }
    public void SetValue(float value) => set_Value(value);
    public void SetMinimum(float value) => set_Minimum(value);
    public void SetMaximum(float value) => set_Maximum(value);
    public void SetIncrement(float value) => set_Increment(value);
    public void SetDecimals(int value) => set_DecimalPlaces(value);
    public void SetUnit(string value) => set_LabelText(value);
    public void AddValueChanged(EventHandler eventHandler) => AddValueChangedHandler(eventHandler);
    public event EventHandler ValueChanged { add => AddValueChangedHandler(value); remove => UnsubscribeInnerValueChanged(value); }
    public void AddChanged(EventHandler eventHandler) => Leave += eventHandler;
    public void AddKeyDownHandler(EventHandler eventHandler) => _numericUpDown.KeyDown += (s, e) => eventHandler(s, e);
    public void AddKeyUpHandler(EventHandler eventHandler) => _numericUpDown.KeyUp += (s, e) => eventHandler(s, e);
    public void SetFontSize(int size) => Font = new System.Drawing.Font(Font.FontFamily, size);
    public void SetEnabled(bool enabled) => SetIsVisible(enabled);
}
