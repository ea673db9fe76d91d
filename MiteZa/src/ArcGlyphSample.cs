/*
 * Draws three identical diamonds in unit coordinates, each 0.2 higher than the one before it, so
 * they overlap as a stack. The fill for each comes from the single foreground color: offset by 130
 * for the lowest, by 65 for the middle and unchanged for the top, which is drawn last.
 */
using SkiaSharp;

internal sealed class ArcGlyphSample : GlyphRenderer
{
    protected override void Initialize()
    {
        var cachePauseColor = ForegroundColor();

        var cahcePoints = new SKPoint[]
{
            new SKPoint(0.5f, 0.4f),
            new SKPoint(0.05f, 0.65f),
            new SKPoint(0.5f, 0.9f),
            new SKPoint(0.95f, 0.65f)
        };
        DrawPolygon(cahcePoints, SkiaHelpers.OffsetChannels(cachePauseColor, 130), false, StringPool.GetString(313769862), 1f);

        var cachePoints2 = new SKPoint[]
{
            new SKPoint(0.5f, 0.2f),
            new SKPoint(0.05f, 0.45f),
            new SKPoint(0.5f, 0.7f),
            new SKPoint(0.95f, 0.45f)
        };
        DrawPolygon(cachePoints2, SkiaHelpers.OffsetChannels(cachePauseColor, 65), false, StringPool.GetString(313769862), 1f);

        var cachePoints3 = new SKPoint[]
{
            new SKPoint(0.5f, 0f),
            new SKPoint(0.05f, 0.25f),
            new SKPoint(0.5f, 0.5f),
            new SKPoint(0.95f, 0.25f)
        };
        // The top diamond spans y 0 to 0.5 and overlaps the middle one between y 0.2 and 0.5.
        DrawPolygon(cachePoints3, cachePauseColor, false, StringPool.GetString(313769862), 1f);
    }
}
