/*
 * Draws a foreground-colour rectangle, then a red dot at (0.7, 0.2), toward its upper right.
 */
using SkiaSharp;

sealed class RightDotGlyph : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawRectangle(0f, 0f, 0.9f, 0.9f, ForegroundColor(), true, 1f);
        DrawDot(new SKPoint(0.7f, 0.2f), 0.2f, SKColors.Red, false);
    }
}
