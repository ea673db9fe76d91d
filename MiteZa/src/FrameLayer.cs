/*
 * Draws a glyph in unit coordinates: a dashed diagonal, two outline-coloured verticals at x 0.2
 * and 0.8, and two short thicker shadow strokes near the bottom.
 */
using SkiaSharp;

internal sealed class FrameLayer : GlyphRenderer {
    protected override void Initialize()
    {
        DrawDashedLine(0.2f, 0.3f, 0.8f, 0.8f, SKColors.DimGray, 2.0f);
        DrawLine(0.2f, 0.2f, 0.2f, 1f, UiTheme.GetOutlineColor(), 2.0f);
        DrawLine(0.8f, 0.2f, 0.8f, 1f, UiTheme.GetOutlineColor(), 2.0f);
        DrawLine(0f, 0.95f, 0.3f, 0.95f, UiTheme.GetShadowColor(), 3);
        DrawLine(0.7f, 0.95f, 1f, 0.95f, UiTheme.GetShadowColor(), 3);
    }
}
