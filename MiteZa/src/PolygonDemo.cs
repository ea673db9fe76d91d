/*
 * Draws a fixed icon in coordinates between 0 and 1: an L-shaped six-point polygon in the theme
 * fill color, then five red dots of size 0.2.
 */
using System.Linq;
using SkiaSharp;

internal sealed class PolygonDemo : GlyphRenderer
{
    protected override void Initialize()
    {
        var red = SKColors.Red;

        SKPoint[] points =
        [
            new SKPoint(0.5f, 0.1f),
            new SKPoint(0.9f, 0.1f),
            new SKPoint(0.9f, 0.9f),
            new SKPoint(0.1f, 0.9f),
            new SKPoint(0.1f, 0.5f),
            new SKPoint(0.5f, 0.5f),
        ];

        DrawPolygon(points.ToArray(), UiTheme.GetFillColor(), false, StringPool.GetString(313769862), 1);
        // The dots run along the bottom row at y 0.75 and up the right column at x 0.75, and all
        // of them fall inside the polygon.
        DrawDot(new SKPoint(0.25f, 0.75f), 0.2f, red, false);
        DrawDot(new SKPoint(0.5f, 0.75f), 0.2f, red, false);
        DrawDot(new SKPoint(0.75f, 0.75f), 0.2f, red, false);
        DrawDot(new SKPoint(0.75f, 0.5f), 0.2f, red, false);
        DrawDot(new SKPoint(0.75f, 0.25f), 0.2f, red, false);
    }
}
