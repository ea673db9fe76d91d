/*
 * Draws a glyph of five horizontal theme-colored lines plus two foreground polygons.
 */
using SkiaSharp;

internal sealed class GridPainter : GlyphRenderer
{
    protected override void Initialize()
    {
        for (var i = 0; i < 5; ++i)
        {
            // Each step lowers y by 0.18, giving lines at 1, 0.82, 0.64, 0.46 and 0.28, all
            // spanning x from 0.15 to 1.
            DrawLine(0.15f, 1f - i * 0.18f, 1f, 1f - i * 0.18f, UiTheme.GetFillColor(), 2);
        }

        DrawPolygon([new(0, 0.1f), new(0.1f, 0), new(0.5f, 0.5f), new(0.4f, 0.6f)], ForegroundColor(), false, StringPool.GetString(313769862), 1f);
        DrawPolygon([new(0.5f, 0.5f), new(0, 0.5f), new(0.5f, 0)], ForegroundColor(), false, StringPool.GetString(313769862), 1f);
    }
}
