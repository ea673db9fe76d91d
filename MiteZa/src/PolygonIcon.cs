/*
 * Draws three parts in unit coordinates. An accent-colored five-point polygon fills the top band
 * from y 0 to 0.4. A vertical line at x = 0.1, in a darkened secondary shade, runs from y 0.4 to
 * 1. A secondary-shade quadrilateral spans x 0.25 to 1 on the right.
 */
using SkiaSharp;

internal sealed class PolygonIcon : GlyphRenderer
{
    protected override void Initialize()
    {
        SKPoint[] pathPoints = new SKPoint[]
        {
            new SKPoint(0f, 0f),
            new SKPoint(1f, 0f),
            new SKPoint(1f, 0.2f),
            new SKPoint(0.2f, 0.4f),
            new SKPoint(0f, 0.4f)
        };
        base.DrawPolygon(pathPoints, UiTheme.GetAccentColor(), false, StringPool.GetString(313769862), 1f);
        base.DrawLine(0.1f, 0.4f, 0.1f, 1f, SkiaHelpers.OffsetColor(UiTheme.GetSecondaryShadeColor(), -30), 2f);
        SKPoint[] pathPoints2 = new SKPoint[]
        {
            new SKPoint(0.25f, 0.4f),
            new SKPoint(0.25f, 1f),
            new SKPoint(1f, 0.6f),
            new SKPoint(1f, 0.2f)
        };
        base.DrawPolygon(pathPoints2, UiTheme.GetSecondaryShadeColor(), false, StringPool.GetString(313769862), 1f);
    }
}
