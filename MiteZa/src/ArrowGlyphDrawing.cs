/*
 * Draws an icon in unit coordinates: an arc and two crossing bars in the foreground colour, then
 * two shadow-coloured triangles, one with its tip on the right edge and one with its tip on the
 * top edge.
 */
using SkiaSharp;

internal sealed class ArrowGlyphDrawing : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawArcStroke(ForegroundColor(), 0.15f, 0.15f, 0.7f, 0.7f, 90, 90, 2);
        DrawRectangle(0.45f, 0.2f, 0.1f, 0.4f, ForegroundColor(), false, 1);
        DrawRectangle(0.4f, 0.45f, 0.4f, 0.1f, ForegroundColor(), false, 1);
        DrawPolygon(new SKPoint[] { new SKPoint(0.77f, 0.25f), new SKPoint(1, 0.5f), new SKPoint(0.77f, 0.75f) }, UiTheme.GetShadowColor(), false, StringPool.GetString(313769862), 1);
        DrawPolygon(new SKPoint[] { new SKPoint(0.5f, 0), new SKPoint(0.25f, 0.23f), new SKPoint(0.75f, 0.23f) }, UiTheme.GetShadowColor(), false, StringPool.GetString(313769862), 1);
    }
}
