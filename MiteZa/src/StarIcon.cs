/*
 * Draws a ten-point star glyph. The points are written on a 14-unit grid and divided by 14 to give
 * the 0-to-1 coordinates that DrawPolygon receives.
 */
using SkiaSharp;

internal sealed class StarIcon : GlyphRenderer
{
    protected override void Initialize()
    {
        SKPoint[] points = new SKPoint[]
        {
            new SKPoint(0f, 5.5f),
            new SKPoint(3.5f, 9f),
            new SKPoint(2f, 14f),
            new SKPoint(6.5f, 11.5f),
            new SKPoint(12f, 14f),
            new SKPoint(10.5f, 9f),
            new SKPoint(14f, 5.5f),
            new SKPoint(9f, 5f),
            new SKPoint(6.5f, 0f),
            new SKPoint(5f, 5f)
        };
        // For example, (12, 14) becomes about (0.857, 1.0), and (6.5, 0) becomes about (0.464, 0).
        for (int i = 0; i < points.Length; i++)
        {
            points[i].X = points[i].X / 14f;
            points[i].Y = points[i].Y / 14f;
        }

        DrawPolygon(points, ForegroundColor(), false, StringPool.GetString(313769862), 1f);
    }
}
