/*
 * Plain holder for a label, a caption and a SkiaSharp thumbnail, exposed through get/set pairs and
 * a property with no checks.
 */
using SkiaSharp;

internal sealed class ImageItem2
{
    private string _label;
    private string _caption;
    /// <summary>
    /// The bitmap is stored by reference, and this class never disposes it.
    /// </summary>
    private SKBitmap _thumbnail;

    public string GetLabel()
    {
        return _label;
    }

    public void SetLabel(string label)
    {
        _label = label;
    }

    public string GetCaption()
    {
        return _caption;
    }

    public void SetCaption(string caption)
    {
        _caption = caption;
    }

    public SKBitmap Thumbnail
    {
        get
        {
            return _thumbnail;
        }
        set
        {
            _thumbnail = value;
        }
    }
}
