/*
 * Draws a number badge showing 3 in the theme fill color.
 */
using SkiaSharp;
internal sealed class ColorSwatchDrawing : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawNumberBadge(3, UiTheme.GetFillColor());
    }
}
