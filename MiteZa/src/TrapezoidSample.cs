/*
 * Draws a triangle in the accent color along the top edge. Over it goes a slanted four-sided shape
 * in the secondary shade spanning x 0 to 0.9. Last come two vertical lines, each 2 wide, in that
 * shade offset by -30.
 */
using SkiaSharp;

internal sealed class TrapezoidSample : GlyphRenderer
{
    protected override void Initialize()
    {
        var cache7Points = new SKPoint[]
{
            new SKPoint(0.0f, 0f),
            new SKPoint(1f, 0),
            new SKPoint(0.0f, 0.3f)
        };
        var cache7 = cache7Points;
        DrawPolygon(cache7, UiTheme.GetAccentColor(), false, StringPool.GetString(313769862), 1f);
        var cache8Points = new SKPoint[]
{
            new SKPoint(0, 0.35f),
            new SKPoint(0.9f, 0.05f),
            new SKPoint(0.9f, 0.65f),
            new SKPoint(0, 0.95f)
        };
        var cache8 = cache8Points;
        DrawPolygon(cache8, UiTheme.GetSecondaryShadeColor(), false, StringPool.GetString(313769862), 1f);
        // Each line starts 0.05 below the shape's top edge at its x (0.25 at x 0.3, 0.15 at x 0.6)
        // and ends 0.05 below the bottom edge (0.85 and 0.75), so the pair follows the shape's
        // slant.
        DrawLine(
            0.3f,
            0.3f,
            0.3f,
            0.9f,
            SkiaHelpers.OffsetColor(UiTheme.GetSecondaryShadeColor(), -30),
            2f);
        DrawLine(
           0.6f,
            0.2f,
            0.6f,
            0.8f,
            SkiaHelpers.OffsetColor(UiTheme.GetSecondaryShadeColor(), -30),
            2f);
    }
}
