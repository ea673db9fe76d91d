/*
 * Draws a glyph made of a three-point polygon in the top-right corner, a thick diagonal line,
 * pooled text placed at the origin, and an accent-coloured dot with a crosshair on top of it.
 */
using SkiaSharp;

internal sealed class ShapeDemoPainter : GlyphRenderer
{
    protected override void Initialize()
    {
        SKPoint[] points = new SKPoint[]
        {
            new SKPoint(0.6f, 0f),
            new SKPoint(1f, 0f),
            new SKPoint(1f, 0.4f)
        };
        this.DrawPolygon(points, this.ForegroundColor(), false, StringPool.GetString(313769862), 1f);
        this.DrawLine(0.9f, 0.1f, 0.5f, 0.5f, this.ForegroundColor(), 4f);
        this.DrawTextAt(this.ForegroundColor(), StringPool.GetString(313755577), 0f, 0f, 1f, false);
        // The dot and the crosshair share the centre (0.3, 0.7) and size 0.6. The crosshair is
        // drawn second, so it lies over the dot.
        this.DrawDot(new SKPoint(0.3f, 0.7f), 0.6f, UiTheme.GetAccentColor(), false);
        this.DrawCrosshair(new SKPoint(0.3f, 0.7f), 0.6f, this.ForegroundColor());
    }
}
