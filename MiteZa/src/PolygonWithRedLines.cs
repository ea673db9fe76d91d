/*
 * Draws an icon in unit coordinates: a filled four-point polygon in the theme fill colour, a
 * checkmark shifted left by 0.2, and a red arrow made of three lines that meet at (0.95, 0.4).
 */
using System.Windows.Forms;
using SkiaSharp;

internal sealed class PolygonWithRedLines : GlyphRenderer {
    protected override void Initialize() {
        SKPoint[] controlPts = new SKPoint[]
        {
    new SKPoint(0.1f, 0.1f),
    new SKPoint(0.6f, 0.1f),
    new SKPoint(0.5f, 0.7f),
    new SKPoint(0.1f, 0.8f)
        };
        DrawPolygon(controlPts, UiTheme.GetFillColor(), true, StringPool.GetString(313722127), 1);

        DrawCheckmark(-0.2f, 0);
        // The shaft runs along y = 0.4 from x 0.3 to 0.95; the next two lines form the arrowhead.
        DrawLine(0.3f, 0.4f, 0.95f, 0.4f, SKColors.Red, 1.5f);
        DrawLine(0.75f, 0.25f, 0.95f, 0.40f, SKColors.Red, 1.5f);
        DrawLine(0.75f, 0.55f, 0.95f, 0.40f, SKColors.Red, 1.5f);
    }
}
