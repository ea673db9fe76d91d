/*
 * Draws a light gray diamond that touches the top and bottom edges and spans x 0.1 to 0.9. Then it
 * draws two gray full-width lines, 1.5 wide, at heights 0.4 and 0.6.
 */
using SkiaSharp;

internal sealed class DiamondMarkerPainter : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawPolygon
            (
                new SKPoint[]
                {
                    new SKPoint(0.5f, 0f),
                    new SKPoint(0.9f, 0.5f),
                    new SKPoint(0.5f, 1f),
                    new SKPoint(0.1f, 0.5f)
                },
                SKColors.LightGray,
                false,
                StringPool.GetString(313769862),
                1f
            );
        DrawLine(0f, 0.4f, 1f, 0.4f, SKColors.Gray, 1.5f);
        DrawLine(0f, 0.6f, 1f, 0.6f, SKColors.Gray, 1.5f);
    }
}
