/*
 * Draws a foreground-colored arc stroke, then a shadow-colored triangle given in unit coordinates,
 * to form a glyph.
 */
using SkiaSharp;

internal sealed class ArcGlyph : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawArcStroke(ForegroundColor(), 0.15f, 0.15f, 0.7f, 0.7f, -90, 270, 2);
        DrawPolygon(new SKPoint[] {
            new SKPoint(-0.1f,0.5f),
            new SKPoint(0.4f,0.5f),
            new SKPoint(0.15f,0.15f)
        }, UiTheme.GetShadowColor(), false);
    }
}
