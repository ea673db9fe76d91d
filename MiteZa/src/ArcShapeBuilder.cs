/// <summary>
/// Glyph whose Initialize draws a number badge with argument 20 in the theme fill color.
/// </summary>
internal sealed class ArcShapeBuilder : GlyphRenderer
{
	protected override void Initialize()
	{
		DrawNumberBadge(20, UiTheme.GetFillColor());
	}
}
