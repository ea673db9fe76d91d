/*
 * Draws two dots at the same height, a quarter and three quarters across, the second with its fill
 * color offset by -30.
 */
using SkiaSharp;

internal sealed class ArcIcon2 : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawDot(new SKPoint(0.25f, 0.5f), 0.8f, UiTheme.GetFillColor(), false);
        DrawDot(new SKPoint(0.75f, 0.5f), 0.8f, SkiaHelpers.OffsetColor(UiTheme.GetFillColor(), -30), false);
    }
}
