/*
 * Draws a right-angled triangle in the theme fill colour with its right angle at (0.1, 0.1), then
 * calls DrawCheckmark at (0, 0).
 */
using System.Text;

internal sealed class TriangleIconShape : GlyphRenderer
{
    protected override void Initialize()
    {
        SkiaSharp.SKPoint[] points = new SkiaSharp.SKPoint[] { new SkiaSharp.SKPoint(0.1f, 0.1f), new SkiaSharp.SKPoint(0.8f, 0.1f), new SkiaSharp.SKPoint(0.1f, 0.7f) };
        DrawPolygon(points, UiTheme.GetFillColor(), true, StringPool.GetString(313722127), 1f);
        DrawCheckmark(0f, 0f);
    }
}
