/*
 * Draws a glyph of a square inset from 0.1 to 0.9, filled with the theme fill colour, covered by a
 * three-by-three grid of red dots.
 */
using SkiaSharp;
using System.Linq;
internal sealed class PointGridSample : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawPolygon(new SKPoint[]
        {
                new SKPoint(0.1f, 0.1f),
                new SKPoint(0.9f, 0.1f),
                new SKPoint(0.9f, 0.9f),
                new SKPoint(0.1f, 0.9f)
        }.ToArray(), (UiTheme.GetFillColor()), false, StringPool.GetString(313769862), 1f);
        SKColor skColorf = SKColors.Red;
        // Steps of 0.3 from 0.2 give 0.2, 0.5 and 0.8 on each axis before reaching 1.1, so nine
        // dots.
        for (float num = 0.2f; num < 0.9f; num += 0.3f)
        {
            for (float num2 = 0.2f; num2 < 0.9f; num2 += 0.3f)
            {
                DrawDot(new SKPoint(num, num2), 0.2f, skColorf, false);
            }
        }
    }
}
