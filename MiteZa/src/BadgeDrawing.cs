/*
 * Draws a number badge showing 5 in the theme's fill color.
 */
using SkiaSharp;

internal sealed class BadgeDrawing : GlyphRenderer {

	protected override void Initialize() {
		DrawNumberBadge(5, UiTheme.GetFillColor());
	}
}
