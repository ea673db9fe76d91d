/*
 * Draws a glyph in unit coordinates using theme colours: a rectangle at the top, two dashed
 * segments leading down, a bottom line and a red cross.
 */
using SkiaSharp;

internal sealed class CrossIconDrawer : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawRectangle(0.5f, 0f, 0.5f, 0.4f, UiTheme.GetFillColor(), false, 1f);
        DrawDashedLine(0.5f, 0.4f, 0.35f, 0.5f, UiTheme.GetMarkerColor(), 3f);
        DrawDashedLine(0.35f, 0.5f, 0.35f, 1f, UiTheme.GetOutlineColor(), 3f);
        DrawLine(0f, 0.95f, 0.7f, 0.95f, UiTheme.GetOutlineColor(), 3f);
        // Two red diagonals of width 2 spanning 0.05 to 0.45 on both axes cross to form the X.
        DrawLine(0.05f, 0.05f, 0.45000002f, 0.45000002f, SKColors.Red, 2f);
        DrawLine(0.45000002f, 0.05f, 0.05f, 0.45000002f, SKColors.Red, 2f);
    }
}
