/*
 * Draws a glyph in the unit square: a narrow fill-colored bar along the left edge, then three
 * thick outlined segments that start and end at the bar's right edge (x = 0.2).
 */
using SkiaSharp;

internal sealed class ArrowedPolygonPath : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawPolygon([new SKPoint(0f, 0f), new SKPoint(0.2f, 0f), new SKPoint(0.2f, 1f), new SKPoint(0f, 1f)], UiTheme.GetFillColor(), false, StringPool.GetString(313769862), 1f);
        // The segments chain end to start, (0.2,0.2) to (0.6,0.4) to (0.6,0.8) to (0.2,0.8), so
        // the path stays open on the bar side.
        DrawThickLine(UiTheme.GetOutlineColor(), UiTheme.GetShadowColor(), new SKPoint(0.2f, 0.2f), new SKPoint(0.6f, 0.4f), 0.2f, 0.2f);
        DrawThickLine(UiTheme.GetOutlineColor(), UiTheme.GetShadowColor(), new SKPoint(0.6f, 0.4f), new SKPoint(0.6f, 0.8f), 0.2f, 0.2f);
        DrawThickLine(UiTheme.GetOutlineColor(), UiTheme.GetShadowColor(), new SKPoint(0.6f, 0.8f), new SKPoint(0.2f, 0.8f), 0.2f, 0.2f);
    }
}
