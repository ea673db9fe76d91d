/*
 * Draws two 105-degree arcs on the same 0.2 to 0.8 box in the foreground colour, starting at 75
 * and 255 degrees, so they lie 180 degrees apart. It then draws a triangle in the left half and
 * another in the right half in the same colour.
 */
using System.Text;

internal sealed class FaceIconShape : GlyphRenderer
{
    protected override void Initialize()
    {
        SkiaSharp.SKColor foreground = ForegroundColor();
        DrawArcStroke(foreground, 0.2f, 0.2f, 0.6f, 0.6f, 75f, 105f, 2f);
        DrawArcStroke(foreground, 0.2f, 0.2f, 0.6f, 0.6f, 255f, 105f, 2f);

        DrawPolygon(new SkiaSharp.SKPoint[] { new SkiaSharp.SKPoint(0f, 0.5f), new SkiaSharp.SKPoint(0.4f, 0.5f), new SkiaSharp.SKPoint(0.2f, 0.2f) }, foreground, false, StringPool.GetString(313769862), 1f);
        DrawPolygon(new SkiaSharp.SKPoint[] { new SkiaSharp.SKPoint(0.6f, 0.5f), new SkiaSharp.SKPoint(1f, 0.5f), new SkiaSharp.SKPoint(0.8f, 0.8f) }, foreground, false, StringPool.GetString(313769862), 1f);
    }
}
