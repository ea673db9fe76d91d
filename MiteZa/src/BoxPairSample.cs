/*
 * Draws two rectangles of the same size, offset by 0.2 on each axis: first a shadow-colored one
 * with width 2, then a highlight one with width 1.
 */
using SkiaSharp;

internal sealed class BoxPairSample : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawRectangle(
             0.2f,
             0f,
             0.6f,
             0.8f,
             ShadowColor(),
             true,
             2f);
        DrawRectangle(
            0f,
            0.2f,
            0.6f,
            0.8f,
            HighlightColor(),
            false,
            1f);
    }
}
