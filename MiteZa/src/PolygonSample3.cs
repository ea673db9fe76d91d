/*
 * Draws a glyph: an open outline in the link color shaped with two notches, a small link-colored
 * rectangle, a background-colored rectangle over the upper middle, and a gray dashed line across
 * it.
 */
using SkiaSharp;

sealed class PolygonSample3 : GlyphRenderer
{
    protected override void Initialize()
    {
        SKPoint[] pol = new SKPoint[]
        {
            new SKPoint(0, 0), new SKPoint(0, 1), new SKPoint(1, 1),
            new SKPoint(1, 0.2f), new SKPoint(0.8f, 0), new SKPoint(0.8f, 0.35f),
            new SKPoint(0.2f, 0.35f), new SKPoint(0.2f, 0)
        };
        DrawPolygon(pol, LinkColor(), false, StringPool.GetString(313769862), 1);

        DrawRectangle(0.55f, 0, 0.15f, 0.25f, LinkColor(), false, 1);

        DrawRectangle(0.2f, 0.5f, 0.6f, 0.35f, BackgroundColor(), false, 1);

        DrawDashedLine(0.3f, 0.7f, 0.7f, 0.7f, SkiaSharp.SKColors.Gray, 2);   // Line below
    }
}
