/// <summary>
/// Draws, in unit coordinates, a center stem and two side posts slanting in to meet it at (0.5,
/// 0.65), plus full-width filled bands over y 0–0.2 and 0.7–1.
/// </summary>
internal sealed class LineIcon : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawLine(0.5f, 0.2f, 0.5f, 1f, UiTheme.GetOutlineColor(), 2f);
        DrawLine(0.2f, 0.2f, 0.2f, 0.35f, UiTheme.GetOutlineColor(), 2f);
        DrawLine(0.8f, 0.2f, 0.8f, 0.35f, UiTheme.GetOutlineColor(), 2f);
        DrawLine(0.2f, 0.35f, 0.5f, 0.65f, UiTheme.GetOutlineColor(), 2f);
        DrawLine(0.8f, 0.35f, 0.5f, 0.65f, UiTheme.GetOutlineColor(), 2f);
        DrawRectangle(0f, 0.7f, 1f, 0.3f, UiTheme.GetFillColor(), false, 1f);
        DrawRectangle(0f, 0f, 1f, 0.2f, UiTheme.GetFillColor(), false, 1f);
    }
}
