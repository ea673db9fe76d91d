/*
 * A WinForms panel that exposes its item list, colors, background image and scrolling through Skia
 * and interface accessors. Items added through AddItem go into both the Children list and the
 * WinForms Controls collection; ClearAllControls empties both. Most get/set pairs read or write
 * existing Control properties rather than fields; only the note, state code and kind live in
 * private fields.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SkiaSharp;
using System;

public sealed class SkiaPanel : Panel, ChartSeries, IItemContainer, INamedObject
{
    private List<INamedObject> children;
    private string note;
    private int stateCode;
    private int kind;
    /// <summary>
    /// Each instance is named with a fresh GUID string and starts with state code 1 and an empty
    /// Children list.
    /// </summary>
    public SkiaPanel()
    {
        Guid id = Guid.NewGuid();
        SetName(id.ToString());
        SetStateCode(1);
        Children = new List<INamedObject>();
        this.AutoSize = true;
        this.BackgroundImageLayout = ImageLayout.Stretch;
		this.Height = 500;
    }
public SKSizeI GetSize()
    {
        return new SKSizeI(this.Bounds.Width, this.Bounds.Height);
    }

    public List<INamedObject> Children
    {
        get
        {
            return children;
        }
        set
        {
            children = value;
        }
    }
    public System.Collections.Generic.List<INamedObject> GetChildren() => Children;
    public void SetChildren(System.Collections.Generic.List<INamedObject> children) => Children = children;

	/// <summary>
	/// A ColumnPanel gets its blank cells before it is shown. The cast throws InvalidCastException
	/// unless the item is also a Control.
	/// </summary>
	public void AddItem(INamedObject c)
	{
		if (c is ColumnPanel) ((ColumnPanel)c).AddBlankCells();
		Controls.Add((Control)(object)c);
		Children.Add(c);
	}

	/// <summary>
	/// Adds only to Controls, so the document never appears in Children.
	/// </summary>
	public void AddControl(Document c)
	{
		Controls.Add((Control)(object)c);
	}

	public void ClearAllControls()
	{
		Children.Clear();
		Controls.Clear();
	}

	/// <summary>
	/// Each get converts BackgroundImage anew; setting null clears the image.
	/// </summary>
	public SKBitmap BackgroundBitmap
    {
        get
        {
            return BitmapExtensions.ImageToSkBitmap(this.BackgroundImage, false);
        }
        set
        {
            if (value == null) this.BackgroundImage = null;
            else this.BackgroundImage = BitmapExtensions.SkBitmapToBitmap(value);
        }
    }

    public SKColor SkiaBackColor
    {
        get
        {
            return BitmapExtensions.ToSkColor(this.BackColor);
        }
        set
        {
            this.BackColor = BitmapExtensions.ToColor(value);
        }
    }

    /// <summary>
    /// Both accessors turn AutoScroll on whatever value is set; the getter always returns true.
    /// </summary>
    public bool ScrollingEnabled
    {
        get
        {
            this.AutoScroll = true;
            return true;
        }
        set
        {
            this.AutoScroll = true;
            this.VerticalScroll.Enabled = true;
            base.VScroll = true;
        }
    }

    /// <summary>
    /// Handlers are attached to the Control's Click event.
    /// </summary>
    public event EventHandler Activated
    {
        add
        {
            base.Click += value;
        }
        remove
        {
            base.Click -= value;
        }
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
    /// This pair reads and writes Enabled, not Visible.
    /// </summary>
    public bool GetIsVisible()
    {
        return base.Enabled;
    }

    public void SetIsVisible(bool value)
    {
        base.Enabled = value;
    }

    /// <summary>
    /// Order and depth are the panel's Height and Width, so setting them resizes it.
    /// </summary>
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
    /// This pair reads and writes Visible.
    /// </summary>
    public bool GetIsLocked()
    {
        return base.Visible;
    }

    public void SetIsLocked(bool value)
    {
        base.Visible = value;
    }

    /// <summary>
    /// The parent and group ids are the Y and X of Location; each setter keeps the other
    /// coordinate.
    /// </summary>
    public int GetParentId()
    {
        return base.Location.Y;
    }

    public void SetParentId(int value)
    {
        Point p = base.Location;
        base.Location = new Point(p.X, value);
    }

    public int GetGroupId()
    {
        return base.Location.X;
    }

    public void SetGroupId(int value)
    {
        Point p = base.Location;
        base.Location = new Point(value, p.Y);
    }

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
