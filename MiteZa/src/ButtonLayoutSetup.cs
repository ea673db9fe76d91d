/// <summary>
/// Draws a number badge showing 19 in the theme fill colour.
/// </summary>
internal sealed class ButtonLayoutSetup : GlyphRenderer
{
	protected override void Initialize()
	{
		DrawNumberBadge(19, UiTheme.GetFillColor());
	}
}
