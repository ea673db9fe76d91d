/*
 * Draws five horizontal lines in the fill color and a triangle in the foreground color.
 */
using SkiaSharp;

internal sealed class StarGeometryScene : GlyphRenderer
{
    protected override void Initialize()
    {
        // Lines sit at y = 1, 0.82, 0.64, 0.46 and 0.28.
        for (int i = 0; i < 5; i++)
        {
            DrawLine(0.15f, 1f - i * 0.18f, 1f, 1f - i * 0.18f, UiTheme.GetFillColor(), 2f);
        }
        DrawPolygon(new SKPoint[] { new SKPoint(0f, 0f), new SKPoint(0.6f, 0.3f), new SKPoint(0f, 0.6f) }, ForegroundColor(), false, StringPool.GetString(313769862), 1f);
    }
}
