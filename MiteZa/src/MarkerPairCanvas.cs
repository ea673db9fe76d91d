/*
 * Draws two rings centered at (0.5, 0.5): a thicker one in the theme fill color and a thin one in
 * the foreground color.
 */
using SkiaSharp;

internal sealed class MarkerPairCanvas : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawRing(new SKPoint(0.5f, 0.5f), 0.7f, UiTheme.GetFillColor(), 4.5f);
        DrawRing(new SKPoint(0.5f, 0.5f), 0.9f, ForegroundColor(), 0.5f);
    }
}
