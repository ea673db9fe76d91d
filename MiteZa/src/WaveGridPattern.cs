/*
 * Plots light gray points on a 0.05 grid over the unit square wherever a sine-based test is small,
 * then outlines the square in the theme fill color with a transparent fill.
 */
using System;
using System.Linq;
using SkiaSharp;

internal sealed class WaveGridPattern : GlyphRenderer
{
    protected override void Initialize()
    {
        float delta = 0.05f;
        float div = 2 * (float)Math.PI / 0.8f;
        float cosDiv, sinDiv;

        float xi, yi, xj, yj;

        float cos = (float)Math.Cos(0);
        float sin = (float)Math.Sin(0);
        SKColor gridcolor = SKColors.LightGray;

        for (xi = 0; xi < 1f; xi += delta)
        {
            float a = xi * div;
            cosDiv = (float)Math.Cos(a);
            sinDiv = (float)Math.Sin(a);
            for (yi = 0; yi < 1f; yi += delta)
            {
                float phi = yi * div;
                yj = (float)Math.Sin(phi);
                xj = (float)Math.Cos(phi);
                // With cos 1 and sin 0, this tests |sin(a)·cos(phi) + sin(phi)| against 0.1·div,
                // about 0.785; at xi 0 and yi 0 the sum is 0, so that corner point is drawn.
                if (Math.Abs((sinDiv * xj + yj * cos + sin * cosDiv) / div) < 0.1f)
                {
                    DrawPixel(xi, yi, gridcolor);
                }
            }
        }
        SKColor fontcolor = UiTheme.GetFillColor();

        SKPoint[] points = new SKPoint[] { new SKPoint(0, 0), new SKPoint(0, 1), new SKPoint(1, 1), new SKPoint(1, 0) };
        DrawPolygon(points.ToArray(), SKColors.Transparent, true, SkiaHelpers.ToHexString(fontcolor), 5);
    }
}
