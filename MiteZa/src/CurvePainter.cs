/*
 * Draws a fixed glyph on the GlyphRenderer base: two polygons from hard-coded points and two dots
 * of equal size 0.2f, all in the foreground colour.
 */
using SkiaSharp;

internal sealed class CurveSampleView : GlyphRenderer
{
    public CurveSampleView(int size) : base(size, null)
    {
    }

    protected override void Initialize()
    {
        // Every point lies between 0 and 1 on both axes, the same range RectanglePainter uses for
        // its full square.
        SKPoint[] lower = new SKPoint[] { new SKPoint(0f, 1f), new SKPoint(0.05f, 0.75f), new SKPoint(0.25f, 0.95f) };
        this.DrawPolygon(lower, this.ForegroundColor(), false, StringPool.GetString(313769862), 1f);

        SKPoint[] upper = new SKPoint[] { new SKPoint(0.15f, 0.65f), new SKPoint(0.35f, 0.85f), new SKPoint(0.95f, 0.25f), new SKPoint(0.75f, 0.05f) };
        this.DrawPolygon(upper, this.ForegroundColor(), false, StringPool.GetString(313769862), 1f);

        this.DrawDot(new SKPoint(0.15f, 0.25f), 0.2f, this.ForegroundColor(), false);
        this.DrawDot(new SKPoint(0.4f, 0.1f), 0.2f, this.ForegroundColor(), false);
    }
}
