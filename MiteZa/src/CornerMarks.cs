/*
 * Draws a light gray X from corner to corner of the unit square, then fills a small right triangle
 * in the foreground color at each of its four corners.
 */
using SkiaSharp;

internal sealed class CornerMarks : GlyphRenderer
{
    protected override void Initialize()
    {
        // lines
        DrawLine(0, 1, 1, 0, SKColors.LightGray, 2f);
        DrawLine(0, 0, 1, 1f, SKColors.LightGray, 2f);

        // Each corner triangle has legs 0.25 long that run along the square's edges.
        DrawPolygon(new SKPoint[] {
            new SKPoint(0.75f,0),
            new SKPoint(1,0.25f),
            new SKPoint(1,0)
        }, ForegroundColor());

        DrawPolygon(new SKPoint[] {
            new SKPoint(0,0.75f),
            new SKPoint(0,1),
            new SKPoint(0.25f,1),
        }, ForegroundColor());

        DrawPolygon(new SKPoint[] {
            new SKPoint(0,0),
            new SKPoint(0,0.25f),
            new SKPoint(0.25f,0),
        }, ForegroundColor());
        DrawPolygon(new SKPoint[] {
            new SKPoint(1,0.75f),
            new SKPoint(0.75f,1),
            new SKPoint(1,1),
        }, ForegroundColor());
    }
}
