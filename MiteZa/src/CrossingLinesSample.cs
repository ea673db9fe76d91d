/*
 * Draws an X from two width-3 diagonals of the 0.2 to 0.8 square, in the background color.
 */
using SkiaSharp;

internal sealed class CrossingLinesSample : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawLine(0.2f, 0.2f, 0.8f, 0.8f, BackgroundColor(), 3);
        DrawLine(0.8f, 0.2f, 0.2f, 0.8f, BackgroundColor(), 3);
    }
}
