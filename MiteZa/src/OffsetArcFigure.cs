/*
 * Draws a glyph of two vertical outline-coloured lines, a fill-coloured dot at their top, and a
 * red arc.
 */
using SkiaSharp;

internal sealed class UnsupportedIcon : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawLine(0.2f, 0.4f, 0.2f, 1f, UiTheme.GetOutlineColor(), 2f);
        DrawLine(0.4f, 0.4f, 0.4f, 1f, UiTheme.GetOutlineColor(), 2f);
        DrawDot(new SKPoint(0.5f, 0.4f), 0.6f, UiTheme.GetFillColor(), false);
        DrawArc(SKColors.Red, 0.2f, 0.2f, 0.6f, 0.6f, 0f, 90f, false, 1f);
    }
}
