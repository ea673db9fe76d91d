/// <summary>
/// Draws two outline-colored posts at x = 0.2 and 0.8 with an X brace between them. A thicker
/// shadow-colored baseline runs at y = 0.95, and a fill-colored rectangle spans the top fifth.
/// </summary>
internal sealed class CrossBracedFrame : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawLine(0.2f, 0.2f, 0.2f, 1f, UiTheme.GetOutlineColor(), 2f);
        DrawLine(0.8f, 0.2f, 0.8f, 1f, UiTheme.GetOutlineColor(), 2f);
        DrawLine(0.2f, 0.2f, 0.8f, 0.9f, UiTheme.GetOutlineColor(), 2f);
        DrawLine(0.8f, 0.2f, 0.2f, 0.9f, UiTheme.GetOutlineColor(), 2f);
        DrawLine(0f, 0.95f, 1f, 0.95f, UiTheme.GetShadowColor(), 3f);
        DrawRectangle(0f, 0f, 1f, 0.2f, UiTheme.GetFillColor(), false, 1f);
    }
}
