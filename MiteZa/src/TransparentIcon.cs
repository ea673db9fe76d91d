/*
 * Draws the glyph as a dark gray unit-square outline with a background-colored dot at its center.
 */
using SkiaSharp;

internal sealed class TransparentIcon : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawRectangle(0f, 0f, 1f, 1f, SKColors.DarkGray, false, 1f);
        DrawDot(new SKPoint(0.5f, 0.5f), 0.8f, BackgroundColor(), false);
    }
}
