/*
 * Draws a number badge showing 16 in the theme's fill color.
 */
using SkiaSharp;

internal sealed class FontSizeSample : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawNumberBadge(16, UiTheme.GetFillColor());
    }
}
