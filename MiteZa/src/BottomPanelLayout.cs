/*
 * Draws an accent-colored rectangle outline and a pooled text string in the foreground color.
 */
using SkiaSharp;

internal sealed class BottomPanelLayout : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawRectangle(0.1f, 0.65f, 0.9f, 0.4f, UiTheme.GetAccentColor(), false, 1f);
        DrawTextAt(ForegroundColor(), StringPool.GetString(313722260), 0.1f, 0.1f, 0.85f, true);
    }
}
