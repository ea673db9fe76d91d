/*
 * Draws two triangles of the same shape, each with the outline flag set and thickness 1. The first
 * is the fill color offset by -60. The second, offset by +30, sits 0.3 higher and is drawn after
 * the first.
 */
using SkiaSharp;

internal sealed class TrianglePairSample : GlyphRenderer
{
    protected override void Initialize()
    {
        var cachePoints = new SKPoint[]
{
            new SKPoint(0.2f, 0.5f),
            new SKPoint(0.9f, 0.5f),
            new SKPoint(0.1f, 0.9f)
        };

        var cacheColor = SkiaHelpers.OffsetChannels(UiTheme.GetFillColor(), -60);
        var cacheOutline = true;
        var cacheAimStr = StringPool.GetString(313722708);
        var cacheOutlinedThickness = 1f;
        DrawPolygon(
            cachePoints,
            cacheColor,
            cacheOutline,
            cacheAimStr,
            cacheOutlinedThickness);

        // Same vertices as the first triangle moved up by 0.3, so the two overlap between y 0.5
        // and 0.6.
        var cachePoints2 = new SKPoint[]
{
            new SKPoint(0.2f, 0.2f),
            new SKPoint(0.9f, 0.2f),
            new SKPoint(0.1f, 0.6f)
        };

        var cacheColor2 = SkiaHelpers.OffsetChannels(UiTheme.GetFillColor(), 30);
        var cacheOutline2 = true;
        var cacheAimStr2 = StringPool.GetString(313722708);
        var cacheOutlinedThickness2 = 1f;
        DrawPolygon(
            cachePoints2,
            cacheColor2,
            cacheOutline2,
            cacheAimStr2,
            cacheOutlinedThickness2);
    }
}
