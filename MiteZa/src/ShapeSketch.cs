/*
 * Draws a gray outlined rectangle and a light gray eight-point outline across the unit square.
 */
using SkiaSharp;

sealed class ShapeSketch : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawRectangle(0.1f, 0.5f, 0.8f, 0.4f, SKColors.Gray, false, 1f);
        // The outline forms a U whose 0.2-wide arms leave an opening along y = 0.
        DrawPolygon(new SKPoint[8]
        {
            new SKPoint(0f, 0f),
            new SKPoint(0.2f, 0f),
            new SKPoint(0.2f, 0.8f),
            new SKPoint(0.8f, 0.8f),
            new SKPoint(0.8f, 0f),
            new SKPoint(1f, 0f),
            new SKPoint(1f, 1f),
            new SKPoint(0f, 1f)
        }, SKColors.LightGray, false, StringPool.GetString(313769862), 1f);
    }
}
