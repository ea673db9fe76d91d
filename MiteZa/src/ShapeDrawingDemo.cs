/*
 * Draws a fixed glyph when Initialize runs: a three-point polygon, a dot and an arc stroke, with
 * every coordinate between 0 and 1.
 */
using SkiaSharp;

internal sealed class ShapeDrawingDemo : GlyphRenderer {
    protected override void Initialize() {
        SKColor skcolor = this.ForegroundColor();
        SKPoint[] points = new SKPoint[]{
            new SKPoint(0.5f, 0f),
            new SKPoint(0.3f, 0.3f),
            new SKPoint(0.7f, 0.3f)
        };
        // The polygon and dot share the foreground color, while the arc below takes the background
        // color.
        this.DrawPolygon(points, skcolor, false, StringPool.GetString(313769862), 1f);
        this.DrawDot(new SKPoint(0.5f, 0.5f), 0.6f, skcolor, false);
        this.DrawArcStroke(this.BackgroundColor(), 0.3f, 0.3f, 0.4f, 0.4f, 90f, 90f, 1f);
    }
}
