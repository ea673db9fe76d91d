/*
 * Draws a glyph of a theme-colored ring around a smaller foreground dot, both centred at (0.5,
 * 0.5).
 */
using SkiaSharp;

internal sealed class HoleMarkerPainter : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawRing(new SKPoint(0.5f, 0.5f), 0.9f, UiTheme.GetFillColor(), 2);
        DrawDot(new SKPoint(0.5f, 0.5f), 0.25f, ForegroundColor(), false);
    }
}
