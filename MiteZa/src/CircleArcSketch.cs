/*
 * Draws a fixed glyph: a light gray dot, a gray arc spanning 0 to 180, and a dark gray cross.
 */
using SkiaSharp;

internal sealed class CircleArcSketch : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawDot(new SKPoint(0.5f, 0.5f), 0.8f, SKColors.LightGray, false);
        DrawArc(SKColors.Gray, 0.1f, 0.1f, 0.8f, 0.8f, 0f, 180f, false, 1f);
        DrawCross(0.75f, 0.25f, SKColors.DarkGray, 3f);
    }
}
