/// <summary>
/// Draws a vertical shadow-colored line at x = 0.1 and one fill-colored rectangle.
/// </summary>
internal sealed class FrameAndSlotIcon : GlyphRenderer {
    protected override void Initialize() {
        DrawLine(0.1f, 0.1f, 0.1f, 0.9f, UiTheme.GetShadowColor(), 2f);
        DrawRectangle(0.25f, 0.25f, 0.5f, 0.5f, UiTheme.GetFillColor(), true, 2f);
    }
}
