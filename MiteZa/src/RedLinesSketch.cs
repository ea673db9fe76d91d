/*
 * Draws a red glyph in unit coordinates: two width-2 vertical strokes above a wide outlined
 * rectangle, and a narrower rectangle below it.
 */
using SkiaSharp;

sealed class RedLinesSketch : GlyphRenderer
{
    protected override void Initialize()
    {
        SKColor sKColor = new SKColor(byte.MaxValue, 0, 0);
        DrawLine(0.3f, 0.4f, 0.3f, 0.2f, sKColor, 2f);
        DrawLine(0.7f, 0.4f, 0.7f, 0.2f, sKColor, 2f);
        DrawRectangle(0.2f, 0.4f, 0.6f, 0.2f, sKColor, false, 1f);
        DrawRectangle(0.4f, 0.6f, 0.2f, 0.3f, sKColor, false, 1f);
    }
}
