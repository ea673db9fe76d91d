/*
 * Draws a sample in unit coordinates made of two quadrilaterals, one in the highlight color and
 * one in the shadow color, followed by an orange cross.
 */
using SkiaSharp;

internal sealed class PolygonSampleView : GlyphRenderer
{
    protected override void Initialize()
    {
        SKPoint[] front = new SKPoint[]
        {
                    new SKPoint(0, 0.2f),
                    new SKPoint(0f, 1f),
                    new SKPoint(0.8f, 1f),
                    new SKPoint(0.8f, 0.2f),
        };
        DrawPolygon(front, HighlightColor(), false, StringPool.GetString(313769862), 1f);
        // Shares the edge from (0,1) to (0.8,1) with the front quadrilateral and leans over toward
        // (1,0.6).
        SKPoint[] top = new SKPoint[]
        {
                    new SKPoint(0, 1),
                    new SKPoint(0.8f, 1f),
                    new SKPoint(1f, 0.6f),
                    new SKPoint(0.2f, 0.6f)
        };
        DrawPolygon(top, ShadowColor(), false, StringPool.GetString(313769862), 1f);
        DrawCross(0.75f, 0.25f, SKColors.Orange, 3f);
    }
}
