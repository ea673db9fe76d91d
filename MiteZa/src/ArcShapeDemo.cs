/*
 * Draws a glyph from three shapes: a theme-filled dot at (0.5, 0.5), a red 180-degree arc and a
 * green cross.
 */
using SkiaSharp;

internal sealed class ArcShapeDemo : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawDot(new SkiaSharp.SKPoint(0.5f, 0.5f), 0.8f, UiTheme.GetFillColor(), false);
        DrawArc(SKColors.IndianRed, 0.1f, 0.1f, 0.8f, 0.8f, 0f, 180f, false, 1f);
        DrawCross(0.75f, 0.25f, SKColors.Green, 3f);
    }
}
