/*
 * Draws an icon in fractional coordinates: a highlight-coloured rectangle, then a shadow-coloured
 * slanted parallelogram sharing its y = 1 edge and painted over the overlap, then a
 * foreground-coloured cross and a forest-green cross.
 */
using SkiaSharp;

sealed class IconPainter : GlyphRenderer
{
    protected override void Initialize()
    {
        SKPoint[] points = new SKPoint[]
        {
            new SKPoint(0, 0.2f),
            new SKPoint(0, 1),
            new SKPoint(0.8f, 1),
            new SKPoint(0.8f, 0.2f),
        };
        SKPoint[] points2 = new SKPoint[]
        {
            new SKPoint(0, 1),
            new SKPoint(0.8f, 1),
            new SKPoint(1, 0.6f),
            new SKPoint(0.2f, 0.6f),
        };
        DrawPolygon(points, HighlightColor(), false, "projectorout", 1);
        DrawPolygon(points2, ShadowColor(), false, "projectorout", 1);
        DrawCross(0.75f, 0.25f, ForegroundColor(), 3);
        DrawCross(0.5f, 0.5f, SKColors.ForestGreen, 3);
    }
}
