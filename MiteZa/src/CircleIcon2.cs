/*
 * Draws a ring at centre (0.5, 0.5) and a thicker diagonal stroke out to the corner.
 */
using SkiaSharp;

internal sealed class CircleIcon2 : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawRing(new SKPoint(0.5f, 0.5f), 0.7f, ForegroundColor(), 2f);
        DrawLine(0.7f, 0.7f, 1f, 1f, ForegroundColor(), 4f);
    }
}
