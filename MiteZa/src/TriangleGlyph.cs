/*
 * Fills the rectangle spanning y 0 to 0.5 with the theme fill color, then draws a dark red
 * diagonal, an outline-colored vertical and a shadow-colored horizontal line.
 */
using SkiaSharp;

internal sealed class TriangleGlyph : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawPolygon(new SKPoint[] {
            new SKPoint(0,0),
            new SKPoint(0,0.5f),
            new SKPoint(1f,0.5f),
            new SKPoint(1f,0),
        }, UiTheme.GetFillColor(), false);
        DrawLine(0.7f, 0.1f, 0.35f, 0.5f, SKColors.DarkRed, 3);
        DrawLine(0.35f, 0.5f, 0.35f, 1f, UiTheme.GetOutlineColor(), 3);
        DrawLine(0, 0.95f, 0.7f, 0.95f, UiTheme.GetShadowColor(), 3);
    }
}
