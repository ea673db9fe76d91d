/*
 * Draws two concentric rings centred in the unit glyph box and a transparent stroke running
 * downward.
 */
using SkiaSharp;

internal sealed class GroundShapes : GlyphRenderer
{
protected override void Initialize()
{
DrawRing(new SKPoint(0.5f, 0.5f), 0.7f, UiTheme.GetFillColor(), 4.5f); DrawRing(new SKPoint(0.5f, 0.5f), 0.9f, ForegroundColor(), OutlineWidth);

DrawLine(0.5f, 0.6f, 0.5f, 1.0f, SKColors.Transparent, 3f);
}
}
