/*
 * Draws a shadow-colored dot at (0.2, 0.8), a red line at y 0.1 from x 0 to 1, and a triangle with
 * vertices (0.8, 0.1), (1, 0.4) and (0.6, 0.4).
 */
using MiteZa;
using SkiaSharp;

internal sealed class TriangleSample : GlyphRenderer
{
    protected override void Initialize()
    {
        this.DrawDot(new SKPoint(0.2f, 0.8f), 1.1f, UiTheme.GetShadowColor(), true);
        this.DrawLine(0f, 0.1f, 1f, 0.1f, SKColors.Red, 1f);

        this.DrawPolygon([
            new SKPoint(0.8f, 0.1f),
            new SKPoint(1f, 0.4f),
            new SKPoint(0.6f, 0.4f)
        ], UiTheme.GetShadowColor(), false, StringPool.GetString(313769862), 1f);
    }
}
