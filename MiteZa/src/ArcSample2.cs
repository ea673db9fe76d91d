/*
 * Draws a small glyph with the link color: a half-arc stroke, a vertical line down from the arc's
 * left end, and an open triangle to the right.
 */
using SkiaSharp;

sealed class ArcSample2 : GlyphRenderer
{
    protected override void Initialize()
    {
        SKColor cr = LinkColor();

        DrawArcStroke(cr, 0.2f, 0.2f, 0.6f, 0.6f, 180, 180, 3);

        DrawLine(0.2f, 0.5f, 0.2f, 0.8f, cr, 3);

        DrawPolygon(new SKPoint[] {
            new SKPoint(0.6f, 0.5f),
            new SKPoint(1, 0.5f),
            new SKPoint(0.8f, 0.8f)
            },
            cr, // Fill color
            false, // Whether polygon(closed) is closed
            StringPool.GetString(313769862),
            1
            );
    }
}
