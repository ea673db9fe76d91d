/*
 * Draws a filled right triangle with corners at (0.9, 0.1), (0.9, 0.9) and (0.1, 0.9) in unit
 * space, then marks six red dots on it.
 */
using System.Linq;
using SkiaSharp;

internal sealed class TriangleDemo : GlyphRenderer {
    protected override void Initialize() {
        var points = new[] {
            new SKPoint(0.9f, 0.1f),
            new SKPoint(0.9f, 0.9f),
            new SKPoint(0.1f, 0.9f)
        };
        this.DrawPolygon(points.ToArray(), UiTheme.GetFillColor(), false, StringPool.GetString(313769862), 1f);
        var color = SKColors.Red;
        var points2 = new[] {
            new SKPoint(0.15f, 0.85f),
            new SKPoint(0.45f, 0.85f),
            new SKPoint(0.85f, 0.85f),
            new SKPoint(0.85f, 0.45f),
            new SKPoint(0.85f, 0.15f),
            new SKPoint(0.55f, 0.55f)
        };

        // Five dots lie on the bottom and right edges, inset to 0.85. The dot at (0.55, 0.55) sits
        // just inside the hypotenuse, where x + y = 1.
        foreach (var p in points2)
        {
            this.DrawDot(p, 0.2f, color, false);
        }
            
    }
}
