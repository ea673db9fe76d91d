/*
 * Paints a shadow-colored triangle with corners (0.1,0.1), (0.8,0.1) and (0.1,0.8), plus a
 * 0.8-sized shadow dot at (0.9,0.9).
 */
using SkiaSharp;

internal sealed class TriangleIconPainter : GlyphRenderer
{
    protected override void Initialize()
    {
        SKPoint[] corners = new SKPoint[]
        {
            new SKPoint(0.1f, 0.1f),
            new SKPoint(0.8f, 0.1f),
            new SKPoint(0.1f, 0.8f)
        };
        DrawPolygon(corners, UiTheme.GetShadowColor(), false, StringPool.GetString(313769862), 1f);
        DrawDot(new SKPoint(0.9f, 0.9f), 0.8f, UiTheme.GetShadowColor(), false);
    }
}
