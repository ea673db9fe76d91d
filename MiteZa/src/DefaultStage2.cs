/// <summary>
/// Draws cube faces in the theme marker and fill colors, then a checkmark.
/// </summary>
internal sealed class DefaultStage2 : GlyphRenderer
{
    protected override void Initialize()
    {
        this.DrawCubeFaces(UiTheme.GetMarkerColor(), UiTheme.GetFillColor(), UiTheme.GetFillColor());
        this.DrawCheckmark(0f, -0.2f);
    }
}
