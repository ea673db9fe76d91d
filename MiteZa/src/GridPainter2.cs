/*
 * Draws five evenly stepped horizontal lines in the theme fill colour, then two thicker red lines
 * crossing each other.
 */
using SkiaSharp;

internal sealed class GridPainter2 : GlyphRenderer
{
    protected override void Initialize()
    {
        for (int i = 0; i < 5; i++)
        {
            // The y value steps by 0.18 from 1 at i = 0 to 0.28 at i = 4.
            this.DrawLine(0.15f, 1f - i * 0.18f, 1f, 1f - i * 0.18f, UiTheme.GetFillColor(), 2f);
        }
        this.DrawLine(0.75f, 0f, 0.75f, 0.5f, SKColors.Red, 3f);
        this.DrawLine(0.5f, 0.25f, 1f, 0.25f, SKColors.Red, 3f);
    }
}
