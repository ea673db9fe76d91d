/// <summary>
/// Draws a glyph on a unit square with 1-wide outline-colored lines: two side verticals, a diamond
/// through (0.1, 0.5), (0.5, 0.1), (0.9, 0.5) and (0.5, 0.9), four short corner diagonals and a
/// stem below.
/// </summary>
internal sealed class GridIcon2 : GlyphRenderer
{
	protected override void Initialize()
	{
		DrawLine(0.1f, 0.1f, 0.1f, 1f, UiTheme.GetOutlineColor(), 1f);
		DrawLine(0.9f, 0.1f, 0.9f, 1f, UiTheme.GetOutlineColor(), 1f);
		DrawLine(0.1f, 0.5f, 0.5f, 0.1f, UiTheme.GetOutlineColor(), 1f);
		DrawLine(0.5f, 0.1f, 0.9f, 0.5f, UiTheme.GetOutlineColor(), 1f);
		DrawLine(0.1f, 0.5f, 0.5f, 0.9f, UiTheme.GetOutlineColor(), 1f);
		DrawLine(0.5f, 0.9f, 0.9f, 0.5f, UiTheme.GetOutlineColor(), 1f);
		DrawLine(0.1f, 0.1f, 0.3f, 0.3f, UiTheme.GetOutlineColor(), 1f);
		DrawLine(0.9f, 0.1f, 0.7f, 0.3f, UiTheme.GetOutlineColor(), 1f);
		DrawLine(0.1f, 0.9f, 0.3f, 0.7f, UiTheme.GetOutlineColor(), 1f);
		DrawLine(0.9f, 0.9f, 0.7f, 0.7f, UiTheme.GetOutlineColor(), 1f);
		DrawLine(0.5f, 0.9f, 0.5f, 1f, UiTheme.GetOutlineColor(), 1f);
		// Drawn last, a fill-colored rectangle spanning the full width and y from 0 to 0.2.
		DrawRectangle(0f, 0f, 1f, 0.2f, UiTheme.GetFillColor(), false, 1f);
	}
}
