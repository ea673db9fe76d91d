/*
 * Initializes by drawing a 180-degree arc in the theme fill color, then a saddle-brown filled
 * oval.
 */
using SkiaSharp;

internal sealed class BackgroundLayer : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawArc(UiTheme.GetFillColor(), 0.1f, 0.1f, 0.8f, 0.8f, 0f, 180f, false, 1f);
        DrawFilledOval(SKColors.SaddleBrown, 0.1f, 0.35f, 0.8f, 0.3f);
    }
}
