/*
 * Draws a foreground rectangle and a dot, then a background-colour rectangle, which is drawn last
 * so it covers what lies beneath it.
 */
using SkiaSharp;

sealed class PanelGlyph : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawRectangle(0f, 0.35f, 0.8f, 0.3f, ForegroundColor(), false, 1f);
        DrawDot(new SKPoint(0.8f, 0.5f), 0.8f, ForegroundColor(), false);
        DrawRectangle(0.7f, 0.4f, 0.3f, 0.2f, BackgroundColor(), false, 1f);
    }
}
