/*
 * Draws a fixed glyph of five filled triangles and a red line, all within coordinates from 0 to 1.
 */
using SkiaSharp;

internal sealed class TrianglePolygonSketch : GlyphRenderer
{
    protected override void Initialize()
    {
        SKPoint[] points = new SKPoint[3]
        {
            new SKPoint(0f, 0f),
            new SKPoint(0.8f, 0f),
            new SKPoint(0.8f, 0.3f)
        };
        // Four triangles use the theme fill color and each touches (0, 0) or (0.3, 0.6); every
        // polygon call passes the same pooled string.
        SKColor fillColor = UiTheme.GetFillColor();
        DrawPolygon(points, fillColor, true, StringPool.GetString(313722708), 1f);
        DrawPolygon(new SKPoint[3]
        {
            new SKPoint(0f, 0f),
            new SKPoint(0.8f, 0.3f),
            new SKPoint(0.3f, 0.6f)
        }, UiTheme.GetFillColor(), true, StringPool.GetString(313722708), 1f);
        DrawPolygon(new SKPoint[3]
        {
            new SKPoint(0f, 0f),
            new SKPoint(0.3f, 0.6f),
            new SKPoint(0f, 1f)
        }, UiTheme.GetFillColor(), true, StringPool.GetString(313722708), 1f);
        DrawPolygon(new SKPoint[3]
        {
            new SKPoint(0f, 1f),
            new SKPoint(0.3f, 0.6f),
            new SKPoint(0.3f, 1f)
        }, UiTheme.GetFillColor(), true, StringPool.GetString(313722708), 1f);
        // The fifth triangle is light gray and shares its edge from (0.8, 0.3) to (0.3, 0.6) with
        // the second triangle.
        DrawPolygon(new SKPoint[3]
        {
            new SKPoint(0.8f, 0.8f),
            new SKPoint(0.8f, 0.3f),
            new SKPoint(0.3f, 0.6f)
        }, SKColors.LightGray, true, StringPool.GetString(313722708), 1f);
        // The red line is drawn over that shared edge, after all the triangles.
        DrawLine(0.3f, 0.6f, 0.8f, 0.3f, SKColors.Red, 2f);
    }
}
