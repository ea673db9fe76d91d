/*
 * Draws one dot at (0.5, 0.5) with size 0.9, colored by SkiaHelpers.OffsetChannels applied to the
 * theme fill color with 30.
 */
using SkiaSharp;

internal sealed class ArcIcon : GlyphRenderer
{
    protected override void Initialize()
    {
        base.DrawDot(new SKPoint(0.5f, 0.5f), 0.9f, SkiaHelpers.OffsetChannels(UiTheme.GetFillColor(), 30), false);
    }
}
