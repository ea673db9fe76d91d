/*
 * Draws a dot at (1, 1) with size 1.8 in the theme fill color, then two dark red lines of width 2.
 */
using SkiaSharp;

internal sealed class CircleWithLinesIcon : GlyphRenderer
{
    protected override void Initialize()
    {
        base.DrawDot(new SKPoint(1f, 1f), 1.8f, UiTheme.GetFillColor(), false);
        // The lines run horizontally at heights 0.1 and 0.3 and both end at x = 1, so the lower
        // one is longer.
        base.DrawLine(0.6f, 0.1f, 1f, 0.1f, SKColors.DarkRed, 2f);
        base.DrawLine(0.4f, 0.3f, 1f, 0.3f, SKColors.DarkRed, 2f);
    }
}
