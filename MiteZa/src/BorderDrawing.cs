/// <summary>
/// Builds the glyph from one fill-colored rectangle, two outline-colored lines and one
/// shadow-colored line, all at fractional coordinates.
/// </summary>
internal sealed class BorderDrawing : GlyphRenderer
{
	protected override void Initialize()
	{
		DrawRectangle(0.5f, 0f, 0.5f, 0.4f, UiTheme.GetFillColor(), false, 1f);
		DrawLine(0.5f, 0.4f, 0.35f, 0.5f, UiTheme.GetOutlineColor(), 3f);
		DrawLine(0.35f, 0.5f, 0.35f, 1f, UiTheme.GetOutlineColor(), 3f);
		DrawLine(0f, 0.95f, 0.7f, 0.95f, UiTheme.GetShadowColor(), 3f);
	}
}
