/// <summary>
/// Draws a glyph in unit coordinates: a filled dot, two parallel outline strokes and one crossing
/// stroke over it, then a foreground ring drawn last so it sits on top.
/// </summary>
internal sealed class SupportSketch : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawDot(new SkiaSharp.SKPoint(0.5f, 0.5f), 0.9f, SkiaHelpers.OffsetChannels(UiTheme.GetFillColor(), 90), false);
        DrawLine(0.05f, 0.55f, 0.55f, 0.05f, UiTheme.GetOutlineColor(), 2f);
        DrawLine(0.95f, 0.45f, 0.45f, 0.95f, UiTheme.GetOutlineColor(), 2f);
        DrawLine(0.3f, 0.3f, 0.7f, 0.7f, UiTheme.GetOutlineColor(), 2f);
        DrawRing(new SkiaSharp.SKPoint(0.5f, 0.5f), 0.9f, ForegroundColor(), OutlineWidth);
    }
}
