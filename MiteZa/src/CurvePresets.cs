/*
 * Draws a fixed icon in unit coordinates: a filled three-point shape in the top-right corner, a
 * large outlined dot near the centre, and a thick shadowed diagonal line.
 */
using SkiaSharp;
using System.Text;

internal sealed class CurvePresets : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawPolygon([new SKPoint(0.55f, 0), new SKPoint(1, 0), new SKPoint(1, 0.45f)], UiTheme.GetFillColor(), false, StringPool.GetString(313769862), 1);
        DrawDot(new SKPoint(0.47f, 0.47f), 0.5f, UiTheme.GetOutlineColor(), false);
        DrawThickLine(UiTheme.GetOutlineColor(), UiTheme.GetShadowColor(), new SKPoint(0.75f, 0.25f), new SKPoint(0.25f, 0.75f), 0.3f, 0.3f);
    }
}
