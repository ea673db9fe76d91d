using System;
using System.Drawing;
using System.Windows.Forms;
using SkiaSharp;

/// <summary>
/// Picture box control supporting bitmaps, borders, and click events.
/// Displays SkiaSharp bitmaps as Windows Forms images with mouse interaction support.
/// </summary>
public sealed class SkiaPictureBox : PictureBox, ImageView, INamedObject
{
    /// <summary>
    /// Free text note attached to the control.
    /// </summary>
    private string note;
    /// <summary>
    /// State code of the control.
    /// </summary>
    private int stateCode;
    /// <summary>
    /// Kind of the control.
    /// </summary>
    private int kind;

    /// <summary>
    /// Initializes the picturebox. Sets bitmap, background, flat border, sizing, and optional click handler. Uses hand cursor for clickable elements.
    /// </summary>
    /// <param name="width">Picturebox width.</param>
    /// <param name="height">Picturebox height.</param>
    /// <param name="skbmp">Bitmap to display.</param>
    /// <param name="clickr">Optional click event handler.</param>
    /// <param name="tag">Optional tag object.</param>
    public SkiaPictureBox(int width = 16, int height = 16, SKBitmap skbmp = null, EventHandler clickr = null, object tag = null)
    {
        // A new GUID gives each control a distinct name without the caller supplying one.
        SetName(Guid.NewGuid().ToString());
        SetStateCode(1);
        // SetOrder and SetDepth map to Height and Width, so the control size is set from the
        // constructor arguments.
        SetOrder(height);
        SetDepth(width);
        SetTag(tag);

        // Only clickable boxes show the hand cursor; a null handler leaves the default cursor.
        if (clickr != null)
        {
            this.Click += clickr;
            this.Cursor = Cursors.Hand;
        }

        SetPicture(skbmp);
        this.BackColor = Color.White;
        SetBorderFlag(true);

        // At the default 16 by 16 size the image is centred instead of drawn from the top-left
        // corner.
        if (width == 16 && height == 16)
        {
            this.SizeMode = PictureBoxSizeMode.CenterImage;
        }
    }

    /// <summary>
    /// Gets whether to show the border.
    /// </summary>
    public bool HasBorder()
    {
        return this.BorderStyle == BorderStyle.FixedSingle;
    }

    /// <summary>
    /// Sets whether to show the border.
    /// </summary>
    public void SetBorderFlag(bool value)
    {
        if (value)
        {
            this.BorderStyle = BorderStyle.FixedSingle;
            return;
        }

        this.BorderStyle = BorderStyle.None;
    }

    /// <summary>
    /// Gets the background color.
    /// </summary>
    public SKColor BackgroundColor()
    {
        return BitmapExtensions.ToSkColor(this.BackColor);
    }

    /// <summary>
    /// Sets the background color.
    /// </summary>
    public void SetBackgroundColor(SKColor value)
    {
        this.BackColor = BitmapExtensions.ToColor(value);
    }

    /// <summary>
    /// Gets the image displayed in the picturebox.
    /// </summary>
    public SKBitmap GetImage()
    {
        Image image = this.Image;
        if (image != null)
        {
            // Every call converts the current image to a new SKBitmap rather than returning a
            // stored one.
            return BitmapExtensions.ImageToSkBitmap(image, false);
        }

        return null;
    }

    /// <summary>
    /// Sets the image displayed in the picturebox.
    /// </summary>
    public void SetPicture(SKBitmap value)
    {
        // Passing null clears the image; any other value is converted to a Windows Forms bitmap.
        this.Image = value != null ? BitmapExtensions.SkBitmapToBitmap(value) : null;
    }

    public void SetImage(SKBitmap value) => SetPicture(value);
    public void SetThumbnail(SKBitmap value) => SetPicture(value);
    public int GetWidth() => Width;
    public int GetHeight() => Height;
    public bool IsSelected() => HasBorder();
    public void SetSelected(bool value) => SetBorderFlag(value);

    /// <summary>
    /// Gets whether sizing should stretch.
    /// </summary>
    public bool IsStretched()
    {
        return this.SizeMode == PictureBoxSizeMode.StretchImage;
    }

    /// <summary>
    /// Makes the picturebox fill its parent and stretch the image if the value is true.
    /// </summary>
    public void SetStretched(bool value)
    {
        // False does nothing, so docking and stretching once set are never undone here.
        if (value)
        {
            this.Dock = DockStyle.Fill;
            this.SizeMode = PictureBoxSizeMode.StretchImage;
        }
    }

    /// <summary>
    /// Adds a click handler and shows the hand cursor.
    /// </summary>
    public void AddNameChanged(EventHandler handler)
    {
        // Adding a handler always switches to the hand cursor, and removing one never switches it
        // back.
        this.Click += handler;
        this.Cursor = Cursors.Hand;
    }

    /// <summary>
    /// Removes a click handler.
    /// </summary>
    public void RemoveNameChanged(EventHandler handler)
    {
        this.Click -= handler;
    }

    /// <summary>
    /// Adds a mouse enter handler.
    /// </summary>
    public void AddMouseEnter(EventHandler handler)
    {
        this.MouseEnter += handler;
    }

    /// <summary>
    /// Removes a mouse enter handler.
    /// </summary>
    public void RemoveMouseEnter(EventHandler handler)
    {
        this.MouseEnter -= handler;
    }

    /// <summary>
    /// Adds a mouse leave handler.
    /// </summary>
    public void AddMouseLeave(EventHandler handler)
    {
        this.MouseLeave += handler;
    }

    /// <summary>
    /// Removes a mouse leave handler.
    /// </summary>
    public void RemoveMouseLeave(EventHandler handler)
    {
        this.MouseLeave -= handler;
    }

    /// <summary>
    /// Adds a resize handler.
    /// </summary>
    public void AddSizeChanged(EventHandler handler)
    {
        this.Resize += handler;
    }

    /// <summary>
    /// Removes a resize handler.
    /// </summary>
    public void RemoveSizeChanged(EventHandler handler)
    {
        this.Resize -= handler;
    }

    /// <summary>
    /// Gets the name identifier of the control.
    /// </summary>
    public string GetName()
    {
        return this.Name;
    }

    /// <summary>
    /// Sets the name identifier of the control.
    /// </summary>
    public void SetName(string value)
    {
        this.Name = value;
    }

    /// <summary>
    /// Gets the note of the control.
    /// </summary>
    public string GetNote()
    {
        return note;
    }

    /// <summary>
    /// Sets the note of the control.
    /// </summary>
    public void SetNote(string value)
    {
        note = value;
    }

    /// <summary>
    /// Gets whether the control is enabled.
    /// </summary>
    public bool GetIsVisible()
    {
        // Despite its name this reads Enabled, not Visible.
        return this.Enabled;
    }

    /// <summary>
    /// Sets whether the control is enabled.
    /// </summary>
    public void SetIsVisible(bool value)
    {
        this.Enabled = value;
    }

    /// <summary>
    /// Gets the control height.
    /// </summary>
    public int GetOrder()
    {
        return this.Height;
    }

    /// <summary>
    /// Sets the control height.
    /// </summary>
    public void SetOrder(int value)
    {
        this.Height = value;
    }

    /// <summary>
    /// Gets the control width.
    /// </summary>
    public int GetDepth()
    {
        return this.Width;
    }

    /// <summary>
    /// Sets the control width.
    /// </summary>
    public void SetDepth(int value)
    {
        this.Width = value;
    }

    /// <summary>
    /// Gets whether the control is visible.
    /// </summary>
    public bool GetIsLocked()
    {
        // Despite its name this reads Visible; true means the control is shown.
        return this.Visible;
    }

    /// <summary>
    /// Sets whether the control is visible.
    /// </summary>
    public void SetIsLocked(bool value)
    {
        this.Visible = value;
    }

    /// <summary>
    /// Gets the vertical position.
    /// </summary>
    public int GetParentId()
    {
        // The parent id and group id accessors store the Y and X location, not identifiers.
        return this.Location.Y;
    }

    /// <summary>
    /// Sets the vertical position.
    /// </summary>
    public void SetParentId(int value)
    {
        Point location = this.Location;
        // Location is a struct, so a new Point is built to change one coordinate.
        this.Location = new Point(location.X, value);
    }

    /// <summary>
    /// Gets the horizontal position.
    /// </summary>
    public int GetGroupId()
    {
        return this.Location.X;
    }

    /// <summary>
    /// Sets the horizontal position.
    /// </summary>
    public void SetGroupId(int value)
    {
        Point location = this.Location;
        this.Location = new Point(value, location.Y);
    }

    /// <summary>
    /// Gets the state code of the control.
    /// </summary>
    public int GetStateCode()
    {
        return stateCode;
    }

    /// <summary>
    /// Sets the state code of the control.
    /// </summary>
    public void SetStateCode(int value)
    {
        stateCode = value;
    }

    /// <summary>
    /// Gets the Tag property.
    /// </summary>
    public object GetTag()
    {
        return this.Tag;
    }

    /// <summary>
    /// Sets the Tag property.
    /// </summary>
    public void SetTag(object value)
    {
        this.Tag = value;
    }

    /// <summary>
    /// Gets the kind of the control.
    /// </summary>
    public int GetKind()
    {
        return kind;
    }

    /// <summary>
    /// Sets the kind of the control.
    /// </summary>
    public void SetKind(int value)
    {
        kind = value;
    }
}
