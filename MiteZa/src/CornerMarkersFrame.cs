/*
 * Draws a red rectangle outline from (0.1,0.2) to (0.9,0.8) in the unit square, then a dot in the
 * foreground color at each of its four corners.
 */
using SkiaSharp;

internal sealed class CornerMarkersFrame : GlyphRenderer
{
    protected override void Initialize()
    {
        float lineWidth = 2f;
        float crossSize = 0.25f;
        // The edges use fixed red rather than a theme color.
        SKColor c = SKColors.Red;
        DrawLine(0.1f, 0.2f, 0.9f, 0.2f, c, lineWidth);
        DrawLine(0.9f, 0.2f, 0.9f, 0.8f, c, lineWidth);
        DrawLine(0.9f, 0.8f, 0.1f, 0.8f, c, lineWidth);
        DrawLine(0.1f, 0.8f, 0.1f, 0.2f, c, lineWidth);
        // The dots come after all four edges, one per corner where two edges meet.
        DrawDot(new SKPoint(0.1f, 0.2f), crossSize, ForegroundColor(), false);
        DrawDot(new SKPoint(0.9f, 0.2f), crossSize, ForegroundColor(), false);
        DrawDot(new SKPoint(0.1f, 0.8f), crossSize, ForegroundColor(), false);
        DrawDot(new SKPoint(0.9f, 0.8f), crossSize, ForegroundColor(), false);
    }
}
