using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// The interface members are mapped onto control properties: order to Height, depth to Width,
/// parent id to Location.Y, group id to Location.X, and the visible and locked flags to Enabled and
/// Visible.
/// </summary>
public sealed class PartGroupBox : GroupBox, Label2, IItemContainer, INamedObject
{
    private List<INamedObject> children;
    private string uid;
    private int ogmwidth;
    private int ogmheight;

    public PartGroupBox(string txt, List<INamedObject> vars = null)
    {
        Guid uuid = Guid.NewGuid();
        // A fresh GUID gives each box a unique control Name until SetName replaces it.
        Name = uuid.ToString();

        Text = txt;
        Height = 50;
        if (vars != null)
            SetChildren(vars);
        else
            SetChildren(new List<INamedObject>());

        // Docked to fill and set to grow and shrink, so the initial Height of 50 is only a
        // starting value.
        AutoSize = true;
        Dock = DockStyle.Fill;
        AutoSizeMode = AutoSizeMode.GrowAndShrink;
    }

    public void AddChild(INamedObject v)
    {
        // A ColumnPanel makes the box taller by that panel's own order value, which is its height
        // here, and is padded with blank cells before being added. It is docked to the top, not
        // filling the box: under Mono a filling auto-size table in an auto-size box grows with
        // every layout pass.
        if (v is ColumnPanel)
        {
            SetOrder(GetOrder() + v.GetOrder());
            ((ColumnPanel)v).AddBlankCells();
            ((ColumnPanel)v).Dock = DockStyle.Top;
        }

        // Adds the child to the WinForms controls and to the children list together, so the two
        // stay in step; docking takes the children in the order they were added.
        Controls.Add((Control)v);
        ((Control)v).BringToFront();
        GetChildren().Add(v);
    }

    public string GetName()
    {
        return Name;
    }

    public void SetName(string v)
    {
        Name = v;
    }

    public string GetNote()
    {
        return uid;
    }

    public void SetNote(string uid)
    {
        this.uid = uid;
    }

    public bool GetIsVisible()
    {
        return Enabled;
    }

    public void SetIsVisible(bool enabled)
    {
        Enabled = enabled;
    }

    public int GetOrder()
    {
        return Height;
    }

    public void SetOrder(int height)
    {
        Height = height;
    }

    public int GetDepth()
    {
        return Width;
    }

    public void SetDepth(int v)
    {
        Width = v;
    }

    public bool GetIsLocked()
    {
        return Visible;
    }

    public void SetIsLocked(bool visible)
    {
        Visible = visible;
    }

    public int GetParentId()
    {
        return Location.Y;
    }

    public void SetParentId(int v)
    {
        Point p = Location;
        Location = new System.Drawing.Point(p.X,v);
    }

    public int GetGroupId()
    {
        return Location.X;
    }

    public void SetGroupId(int v)
    {
        int x = v;
        Point p = Location;
        Location = new System.Drawing.Point(x, p.Y);
    }

    public int GetStateCode()
    {
        return ogmwidth;
    }

    public void SetStateCode(int ogmwidth)
    {
        this.ogmwidth = ogmwidth;
    }

    public object GetTag()
    {
        return Tag;
    }

    public void SetTag(object v)
    {
        Tag = v;
    }

    public int GetKind()
    {
        return ogmheight;
    }

    public void SetKind(int ogmheight)
    {
        this.ogmheight = ogmheight;
    }

    public List<INamedObject> GetChildren()
    {
        return children;
    }

    public void SetChildren(List<INamedObject> vars)
    {
        children = vars;
    }

    public string GetTitle()
    {
        return Text;
    }

    public void SetTitle(string v)
    {
        Text = v;
    }
}
