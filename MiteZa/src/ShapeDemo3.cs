/*
 * Draws two polygons in unit-square coordinates through DrawPolygon, first in light gray and then
 * in gray. Both use the same pooled label string and point size 1.
 */
using SkiaSharp;

internal sealed class ShapeDemo3 : GlyphRenderer
{
    protected override void Initialize()
    {
        var red = new SKPoint(0, 0);
        var white = new SKPoint(0, 0.5f);
        var blue = new SKPoint(0.25f, 0.9f);
        var points = new SKPoint[]
      {
             red,
             white,
             blue,
             new SKPoint(0.6f, 0.5f),
             new SKPoint(1, 0.5f),
             new SKPoint(1, 0),
        };
        var skColor = SKColors.LightGray;
        bool selected = false;
        var info = StringPool.GetString(313769862);
        float pointSize = 1;
        DrawPolygon(points, skColor, selected, info, pointSize);
        // The second polygon reuses the second, third and fourth points of the first, so this gray
        // triangle lies within the first shape and is drawn after it.
        var points1 = new SKPoint[]
        {
             white,
             blue,
             new SKPoint(0.6f, 0.5f)
        };
        var skColor1 = SKColors.Gray;
        bool selected1 = false;
        var info1 = StringPool.GetString(313769862);
        float pointSize1 = 1;
        DrawPolygon(points1, skColor1, selected1, info1, pointSize1);
    }
}
