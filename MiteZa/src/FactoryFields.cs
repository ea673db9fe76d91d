using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SkiaSharp;

/// <summary>
/// Editor fields that UiElementFactory creates and no other file declares: the int input (IntInputField), the
/// image combo box (ImageComboField), the path/text field (PathTextField), the colour button (ColorPickerButton) and the
/// host of a plug-in control (PropertyEditorView). Like ValueSlider, the generic accessors map
/// onto control properties: IsVisible is Enabled, IsLocked is Visible, Order is Height, Depth is
/// Width, GroupId/ParentId are Location X/Y.
/// </summary>
public abstract class FactoryField : UserControl, IVisualItem, INamedObject
{
    private string note;
    private int stateCode;
    private int kind;
    private bool locked;

    protected FactoryField(string name)
    {
        Name = name;
        stateCode = 1;
        BackColor = Color.Transparent;
        Size = new Size(250, 26);
    }

    public abstract string GetCaption();
    public abstract void SetCaption(string caption);
    public void SetTag2(object tag) => SetCaption(tag?.ToString());
    public virtual object GetTag2() => GetCaption();
    public bool Locked { get => locked; set => locked = value; }

    public string GetName() => Name;
    public void SetName(string name) => Name = name;
    public string GetNote() => note;
    public void SetNote(string value) => note = value;
    public bool GetIsVisible() => Enabled;
    public void SetIsVisible(bool value) => Enabled = value;
    public int GetOrder() => Height;
    public void SetOrder(int value) => Height = value;
    public int GetDepth() => Width;
    public void SetDepth(int value) => Width = value;
    public bool GetIsLocked() => Visible;
    public void SetIsLocked(bool value) => Visible = value;
    public int GetGroupId() => Location.X;
    public void SetGroupId(int value) => Location = new Point(value, Location.Y);
    public int GetParentId() => Location.Y;
    public void SetParentId(int value) => Location = new Point(Location.X, value);
    public int GetStateCode() => stateCode;
    public void SetStateCode(int value) => stateCode = value;
    public object GetTag() => Tag;
    public void SetTag(object value) => Tag = value;
    public int GetKind() => kind;
    public void SetKind(int value) => kind = value;

    /// <summary>
    /// The field fills the control left of an optional unit label, as in LabeledNumericUpDown.
    /// </summary>
    protected void Place(Control field, string unit)
    {
        Label unitLabel = new Label { AutoSize = true, Text = string.IsNullOrEmpty(unit) ? string.Empty : " [" + unit + "]", Dock = DockStyle.Right };
        field.Dock = DockStyle.Fill;
        Controls.Add(field);
        if (unitLabel.Text.Length > 0)
        {
            Controls.Add(unitLabel);
        }
    }
}

/// <summary>
/// Whole-number input: spinner limited to minimum..maximum in steps of increment, with the unit
/// behind it. Changed fires on every edit, Saved when the value is committed (Enter or leaving).
/// </summary>
public sealed class IntInputField : FactoryField, IntEditor
{
    private readonly NumericUpDown input = new NumericUpDown { TextAlign = HorizontalAlignment.Right };
    private readonly Label caption = new Label { AutoSize = true, Dock = DockStyle.Left };
    private EventHandler changed;
    private EventHandler stateChanged;
    private EventHandler saved;

    public IntInputField(string label, int value = 1, int minimum = 0, int maximum = 5, int increment = 1, string unit = "-", string toolTip = "") : base(label)
    {
        input.Minimum = minimum;
        input.Maximum = maximum;
        input.Value = Math.Max(minimum, Math.Min(maximum, value));
        input.Increment = increment;
        Place(input, unit);
        Controls.Add(caption);
        input.MouseWheel += ToolTipHelper.SuppressMouseWheel;
        input.ValueChanged += (s, e) => changed?.Invoke(this, EventArgs.Empty);
        input.Leave += (s, e) => Commit();
        input.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) Commit(); };
        EnabledChanged += (s, e) => stateChanged?.Invoke(this, EventArgs.Empty);
        if (!string.IsNullOrEmpty(toolTip))
        {
            SetNote(toolTip);
        }
    }

    public override string GetCaption() => ((int)input.Value).ToString();
    public override void SetCaption(string text)
    {
        if (int.TryParse(text, out int v))
        {
            input.Value = Math.Max(input.Minimum, Math.Min(input.Maximum, v));
        }
    }

    // Boxed int, so ReflectionMapper.WriteParameters can store it in an int property.
    public override object GetTag2() => GetValue();
    public int GetValue() => (int)input.Value;
    public void SetValue(int value) => input.Value = Math.Max(input.Minimum, Math.Min(input.Maximum, value));
    public int GetWidth() => Width;
    public void SetWidth(int value) => Width = value;
    public int GetHeight() => Height;
    public void SetHeight(int value) => Height = value;
    public int GetX() => Left;
    public void SetX(int value) => Left = value;
    public void SetDepth2(int value) => Width = value;
    public string GetLabel() => caption.Text;
    public void SetLabel(string value) => caption.Text = value;
    public void AddChanged(EventHandler handler) => changed += handler;
    public void RemoveChanged(EventHandler handler) => changed -= handler;
    public void SetPriority(int value) => TabIndex = value;
    public bool IsFrozen() => input.ReadOnly;
    public void AddStateChanged(EventHandler handler) => stateChanged += handler;
    public void RemoveStateChanged(EventHandler handler) => stateChanged -= handler;
    public void AddSaved(EventHandler handler) => saved += handler;
    public void RemoveSaved(EventHandler handler) => saved -= handler;
    public void Commit() => saved?.Invoke(this, EventArgs.Empty);
}

/// <summary>
/// Drop-down list addressed by index; with images, each entry is drawn with its picture (same
/// index) before the text.
/// </summary>
public sealed class ImageComboField : FactoryField, ComboControl
{
    private readonly ComboBox combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
    private readonly List<Bitmap> pictures = new List<Bitmap>();

    public ImageComboField(string label, List<string> items, List<SKBitmap> images = null) : base(label)
    {
        combo.Items.AddRange((items ?? new List<string>()).ToArray());
        if (images != null && images.Count > 0)
        {
            foreach (SKBitmap image in images)
            {
                pictures.Add(image == null ? null : BitmapExtensions.SkBitmapToBitmap(image));
            }
            combo.DrawMode = DrawMode.OwnerDrawFixed;
            combo.DrawItem += DrawEntry;
        }
        if (combo.Items.Count > 0)
        {
            combo.SelectedIndex = 0;
        }
        combo.MouseWheel += ToolTipHelper.SuppressMouseWheel;
        Place(combo, null);
    }

    private void DrawEntry(object sender, DrawItemEventArgs e)
    {
        e.DrawBackground();
        if (e.Index < 0)
        {
            return;
        }
        int x = e.Bounds.X;
        Bitmap picture = e.Index < pictures.Count ? pictures[e.Index] : null;
        if (picture != null)
        {
            e.Graphics.DrawImage(picture, x, e.Bounds.Y, e.Bounds.Height, e.Bounds.Height);
            x += e.Bounds.Height + 2;
        }
        TextRenderer.DrawText(e.Graphics, combo.Items[e.Index].ToString(), e.Font, new Point(x, e.Bounds.Y), e.ForeColor);
        e.DrawFocusRectangle();
    }

    public override string GetCaption() => combo.Text;
    public override void SetCaption(string text) => combo.SelectedIndex = combo.Items.IndexOf(text);
    public int GetSelectedIndex() => combo.SelectedIndex;
    public void SetSelectedIndex(int index) => combo.SelectedIndex = index;
    public void AddSelectedIndexChangedHandler(EventHandler eventHandler) => combo.SelectedIndexChanged += eventHandler;
    public void RemoveSelectedIndexChangedHandler(EventHandler eventHandler) => combo.SelectedIndexChanged -= eventHandler;
}

/// <summary>
/// Text field holding a path or file-name template; the button beside it raises EditRequested,
/// on which the owners open the picker (PartTreeDialog) themselves and write the result back.
/// </summary>
public sealed class PathTextField : FactoryField, ExportSink
{
    private readonly TextBox box = new TextBox();
    private readonly Button editButton = new Button { Text = "...", Width = 26, Dock = DockStyle.Right };

    public PathTextField(string label, string path) : base(label)
    {
        box.Text = path ?? string.Empty;
        Place(box, null);
        Controls.Add(editButton);
    }

    public override string GetCaption() => box.Text;
    public override void SetCaption(string text) => box.Text = text ?? string.Empty;
    public string GetName4() => box.Text;
    public void SetName4(string name) => box.Text = name ?? string.Empty;
    public void AddChanged(EventHandler handler) => box.TextChanged += handler;
    public void RemoveChanged(EventHandler handler) => box.TextChanged -= handler;
    public void AddEditRequested(EventHandler handler) => editButton.Click += handler;
}

/// <summary>
/// Button filled with the current colour; a click opens the colour dialog. The dialog has no
/// alpha, so with allowAlpha the colour keeps its alpha, else the chosen colour is opaque.
/// </summary>
public sealed class ColorPickerButton : FactoryField, ColorField
{
    private readonly Button button = new Button { FlatStyle = FlatStyle.Flat };
    private readonly bool allowAlpha;
    private SKColor color;
    private EventHandler colorChanged;

    public ColorPickerButton(string label, SKColor color, bool allowAlpha = false) : base(label)
    {
        this.allowAlpha = allowAlpha;
        SetColor(color);
        button.Click += OnClick;
        Place(button, null);
    }

    private void OnClick(object sender, EventArgs e)
    {
        using (ColorDialog dialog = new ColorDialog { Color = BitmapExtensions.ToColor(color), FullOpen = true })
        {
            if (dialog.ShowDialog(FindForm()) != DialogResult.OK)
            {
                return;
            }
            SKColor chosen = BitmapExtensions.ToSkColor(dialog.Color);
            SetColor(chosen.WithAlpha(allowAlpha ? color.Alpha : (byte)255));
            colorChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public void SetTooltipText(ToolTip toolTip, string text) => toolTip?.SetToolTip(button, text);

    public override string GetCaption() => color.ToString();
    public override void SetCaption(string text)
    {
        if (SKColor.TryParse(text, out SKColor parsed))
        {
            SetColor(parsed);
        }
    }

    public SKColor GetColor() => color;
    public void SetColor(SKColor value)
    {
        color = value;
        button.BackColor = BitmapExtensions.ToColor(value.WithAlpha(255));
    }

    public void AddColorChanged(EventHandler handler) => colorChanged += handler;
    public void RemoveColorChanged(EventHandler handler) => colorChanged -= handler;
}

/// <summary>
/// Panel item that shows a control supplied from outside (e.g. the Axtra3D bridge control):
/// given as a Type, or as type name plus assembly name. Initialize creates and docks it.
/// </summary>
public interface IPropertyEditor : INamedObject
{
    void Initialize();
}

public sealed class PropertyEditorView : FactoryField, IPropertyEditor
{
    private readonly Type type;
    private readonly string typeName;
    private readonly string assemblyName;

    public PropertyEditorView(Type type) : base(type.Name)
    {
        this.type = type;
    }

    public PropertyEditorView(string name, string propertyName) : base(name)
    {
        typeName = name;
        assemblyName = propertyName;
    }

    public void Initialize()
    {
        Type t = type ?? Type.GetType(typeName + ", " + assemblyName, true);
        Control hosted = (Control)Activator.CreateInstance(t);
        hosted.Dock = DockStyle.Fill;
        Controls.Clear();
        Controls.Add(hosted);
        Height = Math.Max(Height, hosted.Height);
    }

    public override string GetCaption() => Controls.Count > 0 ? Controls[0].Text : string.Empty;
    public override void SetCaption(string caption)
    {
        if (Controls.Count > 0)
        {
            Controls[0].Text = caption;
        }
    }
}
