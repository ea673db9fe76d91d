/*
 * A WinForms button that fulfils the entry and named-object interfaces by mapping each generic
 * getter and setter onto a control property: order onto Height, depth onto Width, visibility onto
 * Enabled, lock onto Visible, and the parent and group ids onto Location Y and X. Once an image is
 * set, Resize re-runs the layout: narrower than 100 px hides the label and centres the image,
 * wider brings back the label kept in fullText.
 */
using SkiaSharp;
using System;
using System.Windows.Forms;
public sealed class ImageButton : Button, IFileEntry, INamedObject
{
    private string note;
    private int stateCode;
    private int kind;
    /// <summary>
    /// Keeps the label last passed to SetFileName, because UpdateImageLayout may blank Text and
    /// needs the original to restore it when the button widens again.
    /// </summary>
    private string fullText = string.Empty;
    public ImageButton(EventHandler click, string text = "", SKBitmap icon = null, string name = "")
    {
        // Empty text with no icon falls back to a resource string so the button is never blank;
        // with an icon the text stays empty and only the image shows.
        if (string.IsNullOrEmpty(text))
        {
            if (icon is null)
                text = ResourceStrings.ResourceText312();
        }
        // Name always gets a fresh GUID; the name argument is stored as the note, not as Name.
        SetName(Guid.NewGuid().ToString());
        SetFileName(text);
        SetStateCode(1);
        if (click is not null)
            AddNameChanged(click);
        // SetOrder writes Height, so the button starts 23 px tall; SetPreview later raises it to
        // 26.
        SetOrder(23);
        if (icon is not null)
            SetPreview(icon);
        Resize += OnResized;
        if (!string.IsNullOrEmpty(name))
            SetNote(name);
    }
    private void OnResized(object sender, EventArgs e)
    {
        UpdateImageLayout();
    }
    public void SetPreview(SKBitmap a)
    {
        Image = BitmapExtensions.SkBitmapToBitmap(a);
        Height = 26;
        UpdateImageLayout();
    }
    private void UpdateImageLayout()
    {
        if (Image is not null)
        {
            // Example: Width 80 gives Text "" and a centred image; Width 120 restores fullText and
            // aligns the image left. Without an image nothing here runs.
            if (Width < 100)
                Text = "";
            else
                Text = fullText;
            if (string.IsNullOrEmpty(Text))
            {
                ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            }
            else
            {
                ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            }
        }
    }
    /// <summary>
    /// Returns the visible Text, which is empty while the layout hides the label, not fullText.
    /// </summary>
    public string GetFileName()
    {
        return Text;
    }
    public void SetFileName(string a)
    {
        fullText = a;
        Text = a;
        UpdateImageLayout();
    }
    public void AddNameChanged(EventHandler a)
    {
        Click += a;
    }
    public void RemoveNameChanged(EventHandler a)
    {
        Click -= a;
    }
    /// <summary>
    /// The argument is ignored; DialogResult OK makes a click close a modal parent form with OK,
    /// and RemoveItem does the same with Cancel.
    /// </summary>
    public void AddItem(IPanelView a)
    {
        DialogResult = System.Windows.Forms.DialogResult.OK;
        Anchor = AnchorStyles.Bottom;
    }
    public void RemoveItem(IPanelView a)
    {
        DialogResult = System.Windows.Forms.DialogResult.Cancel;
        Anchor = AnchorStyles.Bottom;
    }
    public string GetName()
    {
        return Name;
    }
    public void SetName(string a)
    {
        Name = a;
    }
    public string GetNote()
    {
        return note;
    }
    public void SetNote(string a)
    {
        note = a;
    }
    public bool GetIsVisible()
    {
        return Enabled;
    }
    public void SetIsVisible(bool a)
    {
        Enabled = a;
    }
    public int GetOrder()
    {
        return Height;
    }
    public void SetOrder(int a)
    {
        Height = a;
    }
    public int GetDepth()
    {
        return Width;
    }
    public void SetDepth(int a)
    {
        Width = a;
    }
    public bool GetIsLocked()
    {
        return Visible;
    }
    public void SetIsLocked(bool a)
    {
        Visible = a;
    }
    public int GetParentId()
    {
        return Location.Y;
    }
    public void SetParentId(int a)
    {
        Location = new System.Drawing.Point(Location.X, a);
    }
    public int GetGroupId()
    {
        return Location.X;
    }
    public void SetGroupId(int a)
    {
        Location = new System.Drawing.Point(a, Location.Y);
    }
    public int GetStateCode()
    {
        return stateCode;
    }
    public void SetStateCode(int a)
    {
        stateCode = a;
    }
    public object GetTag()
    {
        return Tag;
    }
    public void SetTag(object a)
    {
        Tag = a;
    }
    public int GetKind()
    {
        return kind;
    }
    public void SetKind(int a)
    {
        kind = a;
    }
}
