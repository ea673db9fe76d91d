/*
 * Paints a small glyph over a square grid: a foreground diagonal stroke, then a background-filled
 * triangle, then a thinner background stroke along the same diagonal.
 */
using SkiaSharp;

internal sealed class CurveSamplePainter : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawSquareGrid(ForegroundColor(), OutlineWidth);
        var points = new SKPoint[]
        {
            new(0.4f, 0.4f),
            new(0.9f, 0.6f),
            new(0.6f, 0.9f),
        };
        DrawLine(0.7f, 0.7f, 1f, 1f, ForegroundColor(), 3);
        DrawPolygon(points, BackgroundColor(), true, StringPool.GetString(313722127), 1f);
        DrawLine(0.7f, 0.7f, 0.95f, 0.95f, BackgroundColor(), 2);
    }
}
