/*
 * Draws a glyph from three 2-wide foreground-colored strokes, all starting at (0.5, 0.9).
 */
using SkiaSharp;
internal sealed class ArrowDrawing : GlyphRenderer
{
    protected override void Initialize()
    {
        SKColor color = ForegroundColor();
        DrawLine(0.5f, 0.9f, 0.7f, 0.7f, color, 2f);
        DrawLine(0.5f, 0.9f, 0.3f, 0.7f, color, 2f);
        DrawLine(0.5f, 0.9f, 0.5f, 0.3f, color, 2f);
    }
}
