/*
 * Draws three right-pointing triangles spaced 0.2 apart, with the gray's channels offset by 0, 40
 * and 80.
 */
using SkiaSharp;
internal sealed class TriangleFanDrawing : GlyphRenderer
{
    protected override void Initialize()
    {
        SKColor baseColor = new SKColor(100, 100, 100);
        for (int i = 0; i < 3; i++)
        {
            // For i = 2, left is 0.5 and the tip reaches 0.9.
            float left = 0.1f + i * 0.2f;
            float tip = left + 0.4f;
            SKPoint[] points = new SKPoint[] { new SKPoint(left, 0.1f), new SKPoint(tip, 0.5f), new SKPoint(left, 0.9f) };
            DrawPolygon(points, SkiaHelpers.OffsetChannels(baseColor, i * 40), false, StringPool.GetString(313769862), 1f);
        }
    }
}
