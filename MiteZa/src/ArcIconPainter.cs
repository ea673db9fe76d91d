/*
 * Paints an icon in unit coordinates: a fill-color arc from 0 to 180 degrees in the 0.1–0.9 box,
 * and three foreground dots on its circle.
 */
using SkiaSharp;

internal sealed class ArcIconPainter : GlyphRenderer
{
    protected override void Initialize()
    {
        float dotSize = 0.25f;
        DrawArc(UiTheme.GetFillColor(), 0.1f, 0.1f, 0.8f, 0.8f, 0f, 180f, true, 2f);
        DrawDot(new SKPoint(0.9f, 0.5f), dotSize, ForegroundColor(), false);
        DrawDot(new SKPoint(0.1f, 0.5f), dotSize, ForegroundColor(), false);
        DrawDot(new SKPoint(0.5f, 0.9f), dotSize, ForegroundColor(), false);
    }
}
