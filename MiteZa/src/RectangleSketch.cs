/*
 * Draws a filled foreground-color rectangle with a small red dot at (0.2, 0.7).
 */
using SkiaSharp;

internal sealed class RectangleSketch : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawRectangle(0f, 0f, 0.9f, 0.9f, ForegroundColor(), true, 1f);
        DrawDot(new SKPoint(0.2f, 0.7f), 0.2f, SKColors.Red, false);
    }
}
