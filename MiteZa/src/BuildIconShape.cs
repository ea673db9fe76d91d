/*
 * Draws an icon from unit-square coordinates. First comes a gray five-point outline that runs
 * across the top and dips between two legs, then a small square at the foot of each leg.
 */
using System.Text;

internal sealed class BuildIconShape : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawPolygon(new SkiaSharp.SKPoint[]
        {
            new SkiaSharp.SKPoint(0f, 0f),
            new SkiaSharp.SKPoint(1f, 0f),
            new SkiaSharp.SKPoint(0.75f, 0.8f),
            new SkiaSharp.SKPoint(0.5f, 0.3f),
            new SkiaSharp.SKPoint(0.25f, 0.8f)
        }, SkiaSharp.SKColors.Gray, false, StringPool.GetString(313769862), 1f);

        // Each small square is drawn twice in the same place. The first pass uses the background
        // colour at width 1 and the second uses the foreground colour at OutlineWidth, so the
        // foreground pass lies on top.
        DrawRectangle(0.15f, 0.7f, 0.2f, 0.2f, BackgroundColor(), false, 1f);
        DrawRectangle(0.65f, 0.7f, 0.2f, 0.2f, BackgroundColor(), false, 1f);

        DrawRectangle(0.15f, 0.7f, 0.2f, 0.2f, ForegroundColor(), true, OutlineWidth);
        DrawRectangle(0.65f, 0.7f, 0.2f, 0.2f, ForegroundColor(), true, OutlineWidth);
    }
}
