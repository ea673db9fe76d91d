/*
 * Draws a glyph entirely in the foreground color. It has four lines along the unit square's edges,
 * two of them covering only part of their edge. It also has a three-point polygon and a diagonal
 * stroke from (0.9, 0.1) to the center.
 */
using SkiaSharp;

internal sealed class PolylineAxesCanvas : GlyphRenderer
{
    protected override void Initialize()
    {
        SKColor color = ForegroundColor();
        float width = 4f;
        DrawLine(0f, 0f, 0.4f, 0f, color, width);
        DrawLine(0f, 0f, 0f, 1f, color, width);
        DrawLine(0f, 1f, 1f, 1f, color, width);
        DrawLine(1f, 1f, 1f, 0.6f, color, width);
        SKPoint[] points = new SKPoint[]
        {
            new SKPoint(0.3f, 0.3f),
            new SKPoint(0.3f, 0.7f),
            new SKPoint(0.7f, 0.7f)
        };
        DrawPolygon(points, color, false, StringPool.GetString(313769862), 1f);
        DrawLine(0.9f, 0.1f, 0.5f, 0.5f, color, 4f);
    }
}
