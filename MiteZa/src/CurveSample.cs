/*
 * Draws a four-point shape in unit coordinates, passing the theme's fill color as a hex string,
 * then marks each vertex with a dot of radius 0.25 in the foreground color.
 */
using MiteZa;
using SkiaSharp;
using System.Linq;

internal sealed class CurveSample : GlyphRenderer
{
    protected override void Initialize()
    {
        float r = 0.25f;
        var points = new SKPoint[]
        {
            new(0.1f, 0.1f), new(0.9f, 0.3f), new(0.8f, 0.8f), new(0.2f, 0.5f)
        };

        this.DrawPolygon(points.ToArray(), this.BackgroundColor(), true, SkiaHelpers.ToHexString(UiTheme.GetFillColor()), 2f);

        foreach (var p in points)
        {
            this.DrawDot(p, r, this.ForegroundColor(), false);
        }
    }
}
