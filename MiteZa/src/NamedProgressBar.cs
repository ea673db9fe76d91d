/*
 * Wraps a WinForms progress bar behind Get/Set accessor pairs. Most pairs read and write inherited
 * control properties directly, and three use private fields. The constructor gives each instance a
 * fresh GUID name and sets its starting state through these same setters.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

public sealed class NamedProgressBar : System.Windows.Forms.ProgressBar, ProgressBar, INamedObject
{

    #region Ctors

    public NamedProgressBar()
    {
        SetName(Guid.NewGuid().ToString());
        // SetOrder writes Height and SetIsLocked writes Visible, so a new instance is 20 pixels
        // tall and hidden.
        SetStateCode(1);
        SetOrder(20);
        SetIsLocked(false);
        SetMinimum(0);
        SetMaximum(100);
        SetValue(0);
    }

    #endregion

    #region Properties

    public int        GetMaximum() => Maximum;
    public void       SetMaximum(int a) => Maximum = a;
    public int        GetMinimum() => Minimum;
    public void       SetMinimum(int a) => Minimum = a;
    public int        GetValue() => Value;
    public void       SetValue(int a)
    {
        // The value is clamped before assignment because the inherited Value setter throws outside
        // Minimum..Maximum. With 0..100, SetValue(150) stores 100 and SetValue(-5) stores 0.
        if (a > GetMaximum()) a = GetMaximum();
        if (a < GetMinimum()) a = GetMinimum();
        Value = a;
    }
    public string     GetName() => Name;
    public void       SetName(string a) => Name = a;
    public string     GetNote() => _alias;
    public void       SetNote(string a) => _alias = a;
    public bool       GetIsVisible() => Enabled;
    public void       SetIsVisible(bool a) => Enabled = a;
    /// <summary>
    /// Order and Depth are the control's Height and Width, and ParentId and GroupId below are its
    /// Location Y and X, so changing them resizes or moves the control.
    /// </summary>
    public int        GetOrder() => Height;
    public void       SetOrder(int a) => Height = a;
    public int        GetDepth() => Width;
    public void       SetDepth(int a) => Width = a;
    public bool       GetIsLocked() => Visible;
    public void       SetIsLocked(bool a) => Visible = a;
    public int        GetParentId() => Location.Y;
    public void       SetParentId(int a)
    {
        var p = Location;
        Location = new Point(p.X,a);
    }
    public int        GetGroupId() => Location.X;
    public void       SetGroupId(int a)
    {
        var p = Location;
        Location = new Point(a, p.Y);
    }
    public int        GetStateCode() => _siblingIndex;
    public void       SetStateCode(int a) => _siblingIndex = a;
    public object     GetTag() => Tag;
    public void       SetTag(object a) => Tag = a;
    public int        GetKind() => _autoSize;
    public void       SetKind(int a) => _autoSize = a;

    #endregion

    #region Fields

    private string _alias;
    private int _siblingIndex;
    private int _autoSize;

    #endregion

}
