/*
 * Draws a small line glyph in unit coordinates: a bent grey stroke over a base line, then a thin
 * overlay on the upper segment and a dot at its top end.
 */
using SkiaSharp;

internal sealed class BasicGeometryFigure : GlyphRenderer
{
    protected override void Initialize()
    {
        SKColor color = new SKColor(200, 200, 200);
        DrawLine(0.7f, 0.2f, 0.35f, 0.5f, color, 4f);
        DrawLine(0.35f, 0.5f, 0.35f, 1f, color, 4f);
        DrawLine(0.0f, 0.95f, 0.7f, 0.95f, color, 4f);
        // The 1-pixel line and the dot are drawn after the 4-pixel strokes, so they sit on top of
        // them.
        DrawLine(0.7f, 0.2f, 0.35f, 0.5f, UiTheme.GetEmptyColor(), 1f);
        DrawDot(new SKPoint(0.7f, 0.2f), 0.4f, UiTheme.GetEmptyColor(), false);
    }
}
