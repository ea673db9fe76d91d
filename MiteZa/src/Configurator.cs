/// <summary>
/// Passes 13 and the theme fill color to DrawNumberBadge when initialized.
/// </summary>
internal sealed class Configurator : GlyphRenderer
{
	protected override void Initialize()
	{
		DrawNumberBadge(13, UiTheme.GetFillColor());
	}
}
