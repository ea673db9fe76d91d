/*
 * Draws a glyph: a foreground-colored rectangle from the origin out to 0.9 on each axis, and a red
 * dot at (0.7, 0.7).
 */
using SkiaSharp;

internal sealed class CircleMarkerCanvas : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawRectangle(0f, 0f, 0.9f, 0.9f, ForegroundColor(), true, 1f);
        DrawDot(new SKPoint(0.7f, 0.7f), 0.2f, SKColors.Red, false);
    }
}
