/*
 * Wraps a bitmap as a legend element that is always laid out at the legend's inner width, keeping
 * the bitmap's aspect ratio.
 */
using SkiaSharp;

internal sealed class BitmapElement : Element
{
    private SKBitmap image;
    public BitmapElement(SKBitmap bitmap)
    {
        SetBitmap(bitmap);
    }
    public SKBitmap GetBitmap()
    {
        return image;
    }

    public void SetBitmap(SKBitmap image)
    {
        this.image = image;
    }
    public override void Draw(LegendBuilder legend, SKCanvas canvas, SKRect skRegion)
    {
        // The bitmap is rescaled to the inner width on every draw and then drawn into the supplied
        // region.
        var imageBitmap = SkiaHelpers.ResizeToWidth(GetBitmap(), (int)legend.GetInnerWidth());
        canvas.DrawBitmap(imageBitmap, skRegion);
    }
    public override SKSize Measure(LegendBuilder legend)
    {
        // Once a size has been cached it is returned as is, even if SetBitmap later swaps the
        // image.
        if (DesiredSize != SKSize.Empty)
        {
            return DesiredSize;
        }
        // Height follows the aspect ratio: a 200×100 bitmap with inner width 400 gives 100 × 400 /
        // 200 = 200, so the size is 400×200.
        DesiredSize = new SKSize(legend.GetInnerWidth(), GetBitmap().Height * legend.GetInnerWidth() / GetBitmap().Width);
        return DesiredSize;
    }
}
