/// <summary>
/// Draws a fixed glyph in unit coordinates: a vertical line, a rectangle and a horizontal line near
/// 0.95.
/// </summary>
internal sealed class OverlayLayout : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawLine(0.5f, 0.3f, 0.5f, 1f, UiTheme.GetOutlineColor(), 3f);
        DrawRectangle(0.1f, 0f, 0.8f, 0.4f, UiTheme.GetFillColor(), false, 1f);
        DrawLine(0.15f, 0.95f, 0.85f, 0.95f, UiTheme.GetShadowColor(), 3f);
    }
}
