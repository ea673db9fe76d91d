/*
 * Draws a glyph of two five-point polygons in unit coordinates: a right-hand shape notched inward
 * at x 0.8 in the accent colour, and a left-hand shape pointing right at x 0.6 in the outline
 * colour.
 */
using SkiaSharp;

internal sealed class PolygonLayer : GlyphRenderer {
    protected override void Initialize()
    {
        var pushedPoints = new SKPoint[] {
        new SKPoint(0.6f, 0),
        new SKPoint(1, 0),
        new SKPoint(1, 1),
        new SKPoint(0.6f, 1),
        new SKPoint(0.8f, 0.5f), };
        var poppedPoints = new SKPoint[] {
        new SKPoint(0, 0),
        new SKPoint(0.4f,0),
        new SKPoint(0.6f,0.5f),
        new SKPoint(0.4f,1),
        new SKPoint(0,1), };
        DrawPolygon(pushedPoints, UiTheme.GetAccentColor(), false, StringPool.GetString(313769862), 1);
        DrawPolygon(poppedPoints, UiTheme.GetOutlineColor(), false, StringPool.GetString(313769862), 1);
    }
}
