/*
 * Draws a gray grid, then a background-colored triangle over it. Near the corner it draws a 3-wide
 * gray stroke, then a thinner, shorter background-colored stroke along it.
 */
using SkiaSharp;

internal sealed class GrayShapesIcon : GlyphRenderer {
    protected override void Initialize() {
        DrawSquareGrid(SKColors.Gray, OutlineWidth);
        SKPoint[] points = new SKPoint[] { new SKPoint(0.4f, 0.4f), new SKPoint(0.9f, 0.6f), new SKPoint(0.6f, 0.9f) };
        DrawLine(0.7f, 0.7f, 1f, 1f, SKColors.Gray, 3f);
        DrawPolygon(points, BackgroundColor(), true, StringPool.GetString(313722127), 1f);
        DrawLine(0.7f, 0.7f, 0.95f, 0.95f, BackgroundColor(), 2f);
    }
}
