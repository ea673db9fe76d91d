/*
 * Glyph that draws one triangle, pointing toward larger X, in the foreground color.
 */
using SkiaSharp;

internal sealed class CurveDefaults : GlyphRenderer
{
    protected override void Initialize()
    {
        // Vertices stay between 0.2 and 0.8 on both axes, with the tip at mid-height.
        DrawPolygon(new SKPoint[3]
        {
            new SKPoint(0.2f, 0.2f),
            new SKPoint(0.8f, 0.5f),
            new SKPoint(0.2f, 0.8f)
        }, ForegroundColor(), false, StringPool.GetString(313769862), 1f);
    }
}
