/*
 * Draws a guide glyph in unit coordinates with a 2-unit stroke. Two vertical sides run at x 0.05
 * and 0.95, and two horizontal bars run at y 0.05 and 0.45. Four corner triangles hang under the
 * bars, all in the foreground colour.
 */
using Axtra3D.Bridge.SDK;
using SkiaSharp;

internal sealed class FrameGuideSketch : GlyphRenderer {
    protected override void Initialize() {
        DrawLine(0.05f, 0.05f, 0.05f, 0.95f, ForegroundColor(), 2f);
        DrawLine(0.95f, 0.05f, 0.95f, 0.95f, ForegroundColor(), 2f);
        DrawLine(0.05f, 0.05f, 0.95f, 0.05f, ForegroundColor(), 2f);
        // The second bar sits at y 0.45 rather than 0.95, so the verticals continue past it down
        // to 0.95 with no bottom edge.
        DrawLine(0.05f, 0.45f, 0.95f, 0.45f, ForegroundColor(), 2f);
        // Each triangle spans half the width along its bar and drops 0.2 down the outer side. The
        // left pair and right pair mirror each other.
        DrawPolygon(new SKPoint[] { new SKPoint(0.05f, 0.05f), new SKPoint(0.5f, 0.05f), new SKPoint(0.05f, 0.25f) }, ForegroundColor(), false, StringPool.GetString(313769862), 1f);
        DrawPolygon(new SKPoint[] { new SKPoint(0.05f, 0.45f), new SKPoint(0.5f, 0.45f), new SKPoint(0.05f, 0.65f) }, ForegroundColor(), false, StringPool.GetString(313769862), 1f);
        DrawPolygon(new SKPoint[] { new SKPoint(0.5f, 0.05f), new SKPoint(0.95f, 0.05f), new SKPoint(0.95f, 0.25f) }, ForegroundColor(), false, StringPool.GetString(313769862), 1f);
        DrawPolygon(new SKPoint[] { new SKPoint(0.5f, 0.45f), new SKPoint(0.95f, 0.45f), new SKPoint(0.95f, 0.65f) }, ForegroundColor(), false, StringPool.GetString(313769862), 1f);
    }
}
