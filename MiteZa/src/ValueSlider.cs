/*
 * A WinForms control that pairs a TrackBar with an optional NumericUpDown spinner, keeps both at
 * one integer value, and shows a label with the value and its unit. When the user changes either
 * control, the other is updated under the suppressEvents flag, and then the handlers registered
 * through AddValueChanged run. Setting Value in code clamps it to the track bar's range and
 * updates both controls without calling those handlers. Many Get/Set pairs simply read or write
 * base control properties such as Enabled, Height, Width, Visible, Location and Tag.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

public sealed class ValueSlider : UserControl, IValueControl, IVisualItem, INamedObject {

    /// <summary>
    /// Set while one inner control is written from the other or from Value, so the ValueChanged
    /// handlers return at once instead of echoing back and raising valueChanged.
    /// </summary>
    private bool suppressEvents;

    private bool locked;

    private string unit;

    private EventHandler valueChanged;

    private IContainer components;

    private TrackBar tbr;

    private Label lblText;

    private NumericUpDown nud;

    private PictureBox picIconAssignment;

    private Label lblSource;

    private string note;

    private int stateCode;

    private int kind;

    /// <summary>
    /// Minimum and Maximum are set before Value so the clamp uses the new range. The change
    /// handlers are attached only after the initial values are set, so construction calls no
    /// subscribers.
    /// </summary>
    public ValueSlider(string name, int value = 1, int min = 0, int max = 5, int smallChange = 1, string unit = "%", bool showSpinner = false, string tooltip = "") {
        InitializeComponent();
        SetName(name);
        Minimum = min;
        Maximum = max;
        Value = value;
        Step = smallChange;
        SpinnerShown = showSpinner;
        Unit = unit;
        if (!showSpinner) {
            // When the spinner is hidden, the track bar grows by the spinner's 60-pixel width to
            // take its place.
            tbr.Width += 60;
        }
        // Runs after Unit is assigned because the label text depends on it.
        UpdateText();
        tbr.ValueChanged += new EventHandler(this.Tbr_ValueChanged);
        nud.ValueChanged += new EventHandler(this.Nud_ValueChanged);
        picIconAssignment.Visible = false;
        lblSource.Visible = false;
        BackColor = Color.Transparent;
        tbr.MouseWheel += ToolTipHelper.SuppressMouseWheel;
        nud.MouseWheel += ToolTipHelper.SuppressMouseWheel;
        if (!string.IsNullOrEmpty(tooltip)) {
            
            SetNote(tooltip);
        }
    }

    public void ApplyTooltip(ToolTip toolTip, string unformattedText) {
        toolTip.SetToolTip(tbr, unformattedText);
        if (SpinnerShown) {
            foreach (Control control in nud.Controls) {
                // Matches child controls by their type name as a string and sets the tooltip only
                // on those children.
                if (control.GetType().Name.Equals("NonNanUpDown"))
                    toolTip.SetToolTip(control, unformattedText);
            }
        } 
    }

    public void ShowIcon(int iconIndex) {
        // Shows the icon and the source label that the constructor hides.
        picIconAssignment.Visible = true;
        lblSource.Visible = true;
        lblSource.Text = ResourceStrings.ResourceString313701497();
        picIconAssignment.Image = BitmapExtensions.SkBitmapToBitmap(IconCache.GetIcon(typeof(GreenTriangleSample), null));
    }

    private void Nud_ValueChanged(object sender, EventArgs e) {
        if (suppressEvents)
            return;
        suppressEvents = true;
        // The cast drops any fraction, so with decimal places enabled a spinner value of 2.7 moves
        // the track bar to 2.
        tbr.Value = (int)nud.Value;
        suppressEvents = false;
        valueChanged?.Invoke(this, EventArgs.Empty);
    }

    private void Tbr_ValueChanged(object sender, EventArgs e) {
        if (suppressEvents) return;
        suppressEvents = true;
        nud.Value = tbr.Value;
        suppressEvents = false;
        // Called after the spinner is synced so the label shows the track bar's new value.
        UpdateText();
        valueChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// With the spinner shown, the label holds only the unit because the spinner displays the
    /// number. Without it, value 3 and unit "%" give "3 [%]", and an empty unit gives "3".
    /// </summary>
    private void UpdateText() {
        if (SpinnerShown) {
            if (!string.IsNullOrEmpty(Unit)) {
                lblText.Text = " [" + Unit + "]";
            } else {
                lblText.Text = string.Empty;
            }
        } else {
            int value = tbr.Value;
            string text = value.ToString();
            if (!string.IsNullOrEmpty(Unit)) {
                text += " [" + Unit + "]";
            }
            lblText.Text = text ?? string.Empty;
        }
    }

    public string GetCaption() {
        return Value.ToString();
    }

    public void SetCaption(string str) {
        // Text that is not an integer is ignored and leaves the value unchanged. A parsed number
        // is clamped by Value, so "9" with maximum 5 gives 5.
        if (int.TryParse(str, out var result)) {
            Value = result;
            UpdateText();
        }
    }

    public void SetTag2(object replaceValue) {
        replaceValue.ToString();
        // The converted number is clamped by the Value setter.
        Value = Convert.ToInt32(replaceValue);
        UpdateText();
    }

    public object GetTag2() {
        return Value;
    }

    public bool Locked {
        get {
            return locked;
        }
        set {
            locked = value;
        }
    }

    public int Value {
        get {
            return tbr.Value;
        }
        set {
            // Clamping keeps out-of-range numbers from reaching TrackBar.Value and
            // NumericUpDown.Value, which throw on them; for example, -2 with range 0–5 becomes 0.
            if (value > tbr.Maximum) {
                value = tbr.Maximum;
            }
            if (value < tbr.Minimum) {
                value = tbr.Minimum;
            }
            // Because both handlers are suppressed, a value set in code calls no subscribers. The
            // setter does not refresh the label, so callers such as SetCaption call UpdateText
            // afterwards.
            suppressEvents = true;
            tbr.Value = value;
            nud.Value = value;
            suppressEvents = false;
        }
    }

    public int Minimum {
        get {
            return tbr.Minimum;
        }
        set {
            // Both ranges are kept equal because the change handlers copy each control's value
            // into the other.
            tbr.Minimum = value;
            nud.Minimum = value;
        }
    }

    public int Maximum {
        get {
            return tbr.Maximum;
        }
        set {
            tbr.Maximum = value;
            nud.Maximum = value;
        }
    }

    public int Step {
        get {
            return tbr.SmallChange;
        }
        set {
            tbr.SmallChange = value;
            // With a step of 1, tick marks and PageUp/PageDown moves fall every 10 units.
            tbr.TickFrequency = value * 10;
            tbr.LargeChange = value * 10;
            nud.Increment = value;
        }
    }

    public string Unit {
        get {
            return unit;
        }
        set {
            // The label is not refreshed here; UpdateText must run before the new unit appears.
            unit = value;
        }
    }

    public bool SpinnerShown {
        get {
            return nud.Visible;
        }
        set {
            nud.Visible = value;
        }
    }

    /// <summary>
    /// This affects only the spinner's display, because its values still reach the track bar
    /// through an integer cast.
    /// </summary>
    public void SetDecimalPlaces(int places) {
        nud.DecimalPlaces = places;
    }

    public void AddValueChanged(EventHandler handler) {
        // Lock-free add: the compare-exchange loop retries whenever another thread replaced the
        // delegate between the read and the write.
        EventHandler eventHandler = valueChanged;
        EventHandler eventHandler2;
        do {
            eventHandler2 = eventHandler;
            EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref valueChanged, value2, eventHandler2);
        } while ((object)eventHandler != eventHandler2);
    }

    public void RemoveValueChanged(EventHandler handler) {
        EventHandler eventHandler = valueChanged;
        EventHandler eventHandler2;
        do {
            eventHandler2 = eventHandler;
            EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref valueChanged, value2, eventHandler2);
        } while ((object)eventHandler != eventHandler2);
    }

    protected override void Dispose(bool disposing) {
        if (disposing && components != null) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Places the track bar at the left, the spinner at x 254 (60 pixels wide) and the label at x
    /// 321, with the icon and source label on a second row.
    /// </summary>
    private void InitializeComponent() {
        tbr = new TrackBar();
        lblText = new Label();
        nud = new NumericUpDown();
        picIconAssignment = new PictureBox();
        lblSource = new Label();
        ((ISupportInitialize)tbr).BeginInit();
        ((ISupportInitialize)nud).BeginInit();
        ((ISupportInitialize)picIconAssignment).BeginInit();
        SuspendLayout();
        tbr.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
        tbr.Location = new Point(0, 0);
        tbr.Name = "tbr";
        tbr.Size = new Size(252, 45);
        tbr.TabIndex = 0;
        lblText.Anchor = AnchorStyles.Right | AnchorStyles.Top;
        lblText.AutoSize = true;
        lblText.Location = new Point(321, 5);
        lblText.Name = "lblText";
        lblText.Size = new Size(35, 15);
        lblText.TabIndex = 1;
        lblText.Text = "label1";
        nud.Anchor = AnchorStyles.Right | AnchorStyles.Top;
        nud.Location = new Point(254, 3);
        nud.Name = "nud";
        nud.Size = new Size(60, 23);
        nud.TabIndex = 2;
        nud.TextAlign = HorizontalAlignment.Right;
        picIconAssignment.Location = new Point(5, 30);
        picIconAssignment.Name = "picIconAssignment";
        picIconAssignment.Size = new Size(16, 16);
        picIconAssignment.TabIndex = 3;
        picIconAssignment.TabStop = false;
        lblSource.AutoSize = true;
        lblSource.Location = new Point(27, 31);
        lblSource.Name = "lblSource";
        lblSource.Size = new Size(92, 15);
        lblSource.TabIndex = 4;
        lblSource.Text = "Needs Patching";
        AutoScaleDimensions = new SizeF(7f, 15f);
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(lblSource);
        Controls.Add(picIconAssignment);
        Controls.Add(nud);
        Controls.Add(lblText);
        Controls.Add(tbr);
        Name = "Slider";
        Size = new Size(364, 46);
        ((ISupportInitialize)tbr).EndInit();
        ((ISupportInitialize)nud).EndInit();
        ((ISupportInitialize)picIconAssignment).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }

    public string GetName() {
        return base.Name;
    }

    public void SetName(string name) {
        base.Name = name;
    }

    public string GetNote() {
        return note;
    }

    public void SetNote(string text) {
        note = text;
    }

    /// <summary>
    /// "IsVisible" reads and writes Enabled; actual visibility is exposed through
    /// GetIsLocked/SetIsLocked below.
    /// </summary>
    public bool GetIsVisible() {
        return base.Enabled;
    }

    public void SetIsVisible(bool enabled) {
        base.Enabled = enabled;
    }

    /// <summary>
    /// Order is the control's Height and Depth is its Width.
    /// </summary>
    public int GetOrder() {
        return base.Height;
    }

    public void SetOrder(int height) {
        base.Height = height;
    }

    public int GetDepth() {
        return base.Width;
    }

    public void SetDepth(int width) {
        base.Width = width;
    }

    public bool GetIsLocked() {
        return base.Visible;
    }

    public void SetIsLocked(bool visible) {
        base.Visible = visible;
    }

    /// <summary>
    /// ParentId and GroupId are the Y and X coordinates of Location; setting one keeps the other
    /// coordinate as it was.
    /// </summary>
    public int GetParentId() {
        return base.Location.Y;
    }

    public void SetParentId(int y) {
        Point point = base.Location;
        base.Location = new Point(point.X, y);
    }

    public int GetGroupId() {
        return base.Location.X;
    }

    public void SetGroupId(int x) {
        Point point = base.Location;
        base.Location = new Point(x, point.Y);
    }

    /// <summary>
    /// stateCode and kind are only stored and returned; nothing in this control reads them.
    /// </summary>
    public int GetStateCode() {
        return stateCode;
    }

    public void SetStateCode(int code) {
        stateCode = code;
    }

    public object GetTag() {
        return base.Tag;
    }

    public void SetTag(object tag) {
        base.Tag = tag;
    }

    public int GetKind() {
        return kind;
    }

    public void SetKind(int value) {
        kind = value;
    }

}
