/*
 * Draws the full unit square, with corners at 0 and 1, as one polygon in the theme fill colour.
 */
using System.Linq;
using SkiaSharp;

internal sealed class RectanglePainter : GlyphRenderer
{
    protected override void Initialize()
    {
        SKColor color = UiTheme.GetFillColor();
        SKPoint[] points = new SKPoint[] { new SKPoint(0f, 0f), new SKPoint(0f, 1f), new SKPoint(1f, 1f), new SKPoint(1f, 0f) };
        this.DrawPolygon(points.ToArray(), color, false, StringPool.GetString(313769862), 1f);
    }
}
