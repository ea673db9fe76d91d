/*
 * Initialize draws a red horizontal line at y 0.9, then two polygons: a slanted four-point shape
 * in the foreground color and a triangle in the shadow color. Both are drawn with false and the
 * same pooled string argument.
 */
using SkiaSharp;

internal sealed class DemoPolygonScene : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawLine(0.1f, 0.9f, 0.9f, 0.9f, SKColors.Red, 1f);
        SKPoint[] skPoints = new SKPoint[]{
            new SKPoint(0.2f,0f),
            new SKPoint(1.0f,0.75f),
            new SKPoint(1.0f,0.9f),
            new SKPoint(0.2f,0.15f)
        };
        DrawPolygon(skPoints, ForegroundColor(), false, StringPool.GetString(313769862), 1f);
        SKPoint[] skPoints1 = new SKPoint[]{
            new SKPoint(0.45f,0.35f),
            new SKPoint(0.4f,0.8f),
            new SKPoint(0.1f,0.5f)
        };
        DrawPolygon(skPoints1, UiTheme.GetShadowColor(), false, StringPool.GetString(313769862), 1f);
    }
}
