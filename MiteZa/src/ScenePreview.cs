/*
 * Draws a fixed preview glyph in unit coordinates: a light-gray rectangle over y 0 to 0.5, a gray
 * two-segment line falling from its upper right, and a foreground-colored baseline near the
 * bottom.
 */
using SkiaSharp;

internal sealed class ScenePreview : GlyphRenderer
{
    protected override void Initialize()
    {
        this.DrawPolygon(new SKPoint[]
        {
            new SKPoint(0f, 0f),
            new SKPoint(0f, 0.5f),
            new SKPoint(1f, 0.5f),
            new SKPoint(1f, 0f)
        }, SKColors.LightGray, false, StringPool.GetString(313769862), 1f);
        this.DrawLine(0.7f, 0.1f, 0.35f, 0.5f, SKColors.Gray, 3f);
        this.DrawLine(0.35f, 0.5f, 0.35f, 1f, SKColors.Gray, 3f);
        this.DrawLine(0f, 0.95f, 0.7f, 0.95f, this.ForegroundColor(), 3f);
    }
}
