/*
 * Glyph made of a full 360-degree arc stroke and a rectangle, both in the accent color.
 */
using SkiaSharp;

internal sealed class RingDefaults : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawArcStroke(UiTheme.GetAccentColor(), 0.3f, 0.1f, 0.4f, 0.8f, 0f, 360f, 2f);
        DrawRectangle(0.1f, 0.5f, 0.8f, 0.5f, UiTheme.GetAccentColor(), false, 1f);
    }
}
