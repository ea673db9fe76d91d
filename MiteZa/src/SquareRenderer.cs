/*
 * Draws one polygon through the unit square's four corners, using a transparent colour and the
 * theme fill colour.
 */
using System.Linq;
using SkiaSharp;

internal sealed class SquareRenderer : GlyphRenderer
{
    protected override void Initialize()
    {
        var color = UiTheme.GetFillColor();
        var selPoints = new SKPoint[] { new SKPoint(0, 0), new SKPoint(0, 1), new SKPoint(1, 1), new SKPoint(1, 0) };
        DrawPolygon(selPoints.ToArray(), SKColors.Transparent, true, SkiaHelpers.ToHexString(color), 3);
    }
}
