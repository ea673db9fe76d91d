/*
 * Draws two rectangles with the same size values, shifted diagonally, in the foreground colour.
 */
using SkiaSharp;

internal sealed class RectIcon : GlyphRenderer
{
    protected override void Initialize()
    {
        var color = ForegroundColor();
        DrawRectangle(0.2f, 0f, 0.6f, 0.8f, color, true, 2f);
        DrawRectangle(0f, 0.2f, 0.6f, 0.8f, color, false, 2f);
    }
}
