/*
 * Draws a glyph in the foreground color on a 0 to 1 grid: a short stem along y = 0.6 and two lines
 * running to x = 0.7, each meeting a triangle whose tip reaches x = 1.
 */
using SkiaSharp;

internal sealed class ArrowPainter : GlyphRenderer
{
    protected override void Initialize()
    {
        var kr = ForegroundColor();
        var d = 2f;
        DrawLine(0, 0.6f, 0.2f, 0.6f, kr, d);
        DrawLine(0.2f, 0.6f, 0.7f, 0.2f, kr, d);
        DrawLine(0.4f, 0.6f, 0.7f, 0.8f, kr, d);
        var f1 = new SKPoint[]
        {
            new SKPoint(0.7F,0),
            new SKPoint(0.7F,0.4f),
            new SKPoint(1,0.2f)
        };
        DrawPolygon(f1, kr, false, StringPool.GetString(313769862), 1);
        var f2 = new SKPoint[]
        {
            new SKPoint(0.7F,0.6f),
            new SKPoint(0.7F,1),
            new SKPoint(1,0.8f)
        };
        DrawPolygon(f2, kr, false, StringPool.GetString(313769862), 1);
    }
    
}
