/*
 * Initialize draws a vertical shadow-colored line at x 0.9, then a fill-colored rectangle starting
 * at 0.25.
 */
using SkiaSharp;

internal sealed class AlternateSceneDemo : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawLine(0.9f, 0.1f, 0.9f, 0.9f, UiTheme.GetShadowColor(), 2f);
        DrawRectangle(0.25f, 0.25f, 0.5f, 0.5f, UiTheme.GetFillColor(), true, 2f);
    }
}
