/// <summary>
/// Paints two horizontally offset filled ovals in the theme outline color, then a rectangle in the
/// theme fill color between them.
/// </summary>
internal sealed class SupportBeamLayout : GlyphRenderer {
    protected override void Initialize() {
        DrawFilledOval(UiTheme.GetOutlineColor(), 0f, 0f, 0.6f, 2f);
        DrawFilledOval(UiTheme.GetOutlineColor(), 0.4f, 0f, 0.6f, 2f);
        DrawRectangle(0.3f, 0f, 0.4f, 1f, UiTheme.GetFillColor(), false, 1f);
    }
}
