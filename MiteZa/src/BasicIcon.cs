/*
 * Draws a small glyph from fractional coordinates: two vertical outline strokes, a filled dot,
 * then a green arc drawn last over them.
 */
using SkiaSharp;

internal sealed class BasicIcon : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawLine(0.2f, 0.4f, 0.2f, 1f, UiTheme.GetOutlineColor(), 2f);
        DrawLine(0.4f, 0.4f, 0.4f, 1f, UiTheme.GetOutlineColor(), 2f);
        
        DrawDot(new SKPoint(0.5f, 0.4f), 0.6f, UiTheme.GetFillColor(), false);
        DrawArc(SKColors.Green, 0.2f, 0.2f, 0.6f, 0.6f, 90f, 180f, false, 1f);
    }
}
