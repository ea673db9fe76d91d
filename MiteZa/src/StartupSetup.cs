/*
 * On initialization, calls DrawNumberBadge with 12 and the theme's fill color.
 */
using System.Windows.Forms;

internal sealed class StartupSetup : GlyphRenderer
{
	protected override void Initialize()
	{
		DrawNumberBadge(12, UiTheme.GetFillColor());
	}
}
