/*
 * Draws an icon from two unfilled polygons in unit coordinates: a four-point outline in the theme
 * outline colour, then a triangle inside it in the shadow colour.
 */
using SkiaSharp;

internal sealed class TwoPolygonDrawing : GlyphRenderer {
    protected override void Initialize() {
        SKPoint[] outerPts = new SKPoint[]
        {
    new SKPoint(0.2f, 0f),
    new SKPoint(1f, 0.2f),
    new SKPoint(1f, 0.9f),
    new SKPoint(0.2f, 0.15f)
        };
        DrawPolygon(outerPts, UiTheme.GetOutlineColor(), false, StringPool.GetString(313769862), 1);

        SKPoint[] innerPts = new SKPoint[]
        {
    new SKPoint(0.45f, 0.35f),
    new SKPoint(0.4f, 0.8f),
    new SKPoint(0.1f, 0.5f)
        };
        DrawPolygon(innerPts, UiTheme.GetShadowColor(), false, StringPool.GetString(313769862), 1);
    }
}
