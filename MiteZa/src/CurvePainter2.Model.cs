/*
 * Draws a glyph in coordinates from 0 to 1. First come four horizontal lines in the theme fill
 * color at heights 0.1, 0.3, 0.5 and 0.9, each running from x 0 to 0.9. Then a triangle with
 * corners (0.5,0.5), (0.95,0.5) and (0.75,0.95) is drawn in the foreground color, with the
 * background color passed as a hex string.
 */
using SkiaSharp;

internal sealed class CurvePainter2 : GlyphRenderer
{
    protected override void Initialize()
    {
        float lineWidth = 2f;
        DrawLine(0f, 0.1f, 0.9f, 0.1f, UiTheme.GetFillColor(), lineWidth);
        DrawLine(0f, 0.3f, 0.9f, 0.3f, UiTheme.GetFillColor(), lineWidth);
        DrawLine(0f, 0.5f, 0.9f, 0.5f, UiTheme.GetFillColor(), lineWidth);
        DrawLine(0f, 0.9f, 0.9f, 0.9f, UiTheme.GetFillColor(), lineWidth);
        DrawPolygon
            (
                new SKPoint[]
                {
                    new SKPoint(0.5f, 0.5f),
                    new SKPoint(0.95f, 0.5f),
                    new SKPoint(0.75f, 0.95f)
                },
                ForegroundColor(),
                true,
                SkiaHelpers.ToHexString(BackgroundColor()),
                1f
            );
    }
}
