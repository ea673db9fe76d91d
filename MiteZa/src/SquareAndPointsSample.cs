/*
 * Draws a square spanning 0.1 to 0.9 in the theme fill color, then four red dots of size 0.2 at
 * fixed points inside it.
 */
using System.Linq;
using SkiaSharp;

internal sealed class SquareAndPointsSample : GlyphRenderer
{
    protected override void Initialize()
    {
        SKPoint[] square = new SKPoint[] { new SKPoint(0.1f, 0.1f), new SKPoint(0.9f, 0.1f), new SKPoint(0.9f, 0.9f), new SKPoint(0.1f, 0.9f) };
        // ToArray passes DrawPolygon a fresh copy of the square array rather than the array
        // itself.
        DrawPolygon(square.ToArray(), UiTheme.GetFillColor(), false, StringPool.GetString(313769862), 1f);

        SKColor red = SKColors.Red;
        SKPoint[] pts =
        {
            new SKPoint(0.15f, 0.35f),
            new SKPoint(0.65f, 0.15f),
            new SKPoint(0.35f, 0.65f),
            new SKPoint(0.85f, 0.75f),
        };
        // Each dot uses the same color, size and false flag, so only its position differs.
        foreach (var p in pts)
            DrawDot(p, 0.200f, red, false);
    }
}
