/*
 * Draws a glyph of three theme-coloured dots behind two nested triangles. The outer triangle uses
 * the background colour and the inner one the foreground colour.
 */
using SkiaSharp;

internal sealed class TriangleFigure : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawDot(new SKPoint(0.2f, 0.7f), 0.35f, UiTheme.GetSecondaryShadeColor(), true);
        DrawDot(new SKPoint(0.8f, 0.7f), 0.35f, UiTheme.GetSecondaryShadeColor(), true);
        DrawDot(new SKPoint(0.8f, 0.5f), 0.35f, UiTheme.GetFillColor(), true);
        DrawPolygon(new SKPoint[3]
        {
            new SKPoint(0.25f, 0.25f),
            new SKPoint(0.25f, 0.75f),
            new SKPoint(0.75f, 0.5f)
        }, BackgroundColor(), false, StringPool.GetString(313769862), 1f);
        // Drawn last, so the smaller triangle sits inside and over the larger one.
        DrawPolygon(new SKPoint[3]
        {
            new SKPoint(0.35f, 0.35f),
            new SKPoint(0.35f, 0.66f),
            new SKPoint(0.65f, 0.5f)
        }, ForegroundColor(), false, StringPool.GetString(313769862), 1f);
    }
}
