/*
 * Builds a glyph from three rectangles in unit coordinates, one in the theme fill color, then two
 * in the secondary shade.
 */
using SkiaSharp;

internal sealed class BandsSample : GlyphRenderer
{
    protected override void Initialize()
    {
        SKColor bgc = UiTheme.GetFillColor();
        SKColor color = UiTheme.GetSecondaryShadeColor();

        DrawRectangle(0, 0, 1.0f, 0.2f, bgc, false, 1.0f);
        DrawRectangle(0.1f, 0.15f, 0.8f, 1f, color, false, 1.0f);
        DrawRectangle(0f, 0.8f, 1f, 0.2f, color, false, 1.0f);
    }
}
