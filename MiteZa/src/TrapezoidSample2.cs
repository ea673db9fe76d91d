/*
 * Draws a fill-colored rectangle, then a secondary-shade trapezoid spanning x 0.4 to 0.6 at y 0.25
 * and 0.3 to 0.7 at y 0.75, then a full-width secondary-shade rectangle.
 */
using SkiaSharp;
using System.Linq;

internal sealed class TrapezoidSample2 : GlyphRenderer
{
    protected override void Initialize()
    {
        SKColor bgc = UiTheme.GetFillColor();
        SKColor color = UiTheme.GetSecondaryShadeColor();

        DrawRectangle(0, 0, 1.0f, 0.3f, bgc, false, 1.0f);
        var pts = new SKPoint[]
        {
            new SKPoint(0.4f, 0.25f),
            new SKPoint(0.6f, 0.25f),
            new SKPoint(0.7f, 0.75f),
            new SKPoint(0.3f, 0.75f)
        };

        DrawPolygon(pts.ToArray(), color, false, StringPool.GetString(313769862), 1f);
        DrawRectangle(0f, 0.7f, 1f, 0.3f, color, false, 1.0f);
    }
}
