/*
 * Draws a glyph of four thick strokes with theme outline and shadow colours, using coordinates
 * between 0 and 1. A diagonal from (0.3, 0.3) to (0.7, 0.7) joins the ends of the first two
 * strokes.
 */
using SkiaSharp;

internal sealed class FourStrokePattern : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawThickLine(UiTheme.GetOutlineColor(), UiTheme.GetShadowColor(), new SKPoint(0.15f, 0.6f), new SKPoint(0.3f, 0.3f), 0.2f, 0.2f);
        DrawThickLine(UiTheme.GetOutlineColor(), UiTheme.GetShadowColor(), new SKPoint(0.4f, 0.85f), new SKPoint(0.7f, 0.7f), 0.2f, 0.2f);
        DrawThickLine(UiTheme.GetOutlineColor(), UiTheme.GetShadowColor(), new SKPoint(0.3f, 0.3f), new SKPoint(0.7f, 0.7f), 0.2f, 0.2f);
        DrawThickLine(UiTheme.GetOutlineColor(), UiTheme.GetShadowColor(), new SKPoint(0.85f, 0.15f), new SKPoint(0.6f, 0.4f), 0.2f, 0.2f);
    }
}
