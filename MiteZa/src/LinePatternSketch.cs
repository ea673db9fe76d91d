/*
 * Draws a fixed glyph from outline-color lines: a vertical stem at x 0.5 and two arms that meet it
 * at (0.5, 0.65). Below them is a shadow-color base line, and a fill-color rectangle covers the
 * band from y 0 to 0.2.
 */
using SkiaSharp;

internal sealed class LinePatternSketch : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawLine(0.5f, 0.2f, 0.5f, 1f, UiTheme.GetOutlineColor(), 2f);
        DrawLine(0.2f, 0.2f, 0.2f, 0.35f, UiTheme.GetOutlineColor(), 2f);
        DrawLine(0.8f, 0.2f, 0.8f, 0.35f, UiTheme.GetOutlineColor(), 2f);
        DrawLine(0.2f, 0.35f, 0.5f, 0.65f, UiTheme.GetOutlineColor(), 2f);
        DrawLine(0.8f, 0.35f, 0.5f, 0.65f, UiTheme.GetOutlineColor(), 2f);
        DrawLine(0f, 0.95f, 1f, 0.95f, UiTheme.GetShadowColor(), 3f);
        DrawRectangle(0f, 0f, 1f, 0.2f, UiTheme.GetFillColor(), false, 1f);
    }
}
