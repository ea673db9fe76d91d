/*
 * Glyph made of two slanted lines in the theme shadow color and two gray horizontal segments at y
 * 0.8.
 */
using SkiaSharp;

internal sealed class GrayLineShape : GlyphRenderer
{
	protected override void Initialize()
	{
		this.DrawLine(0.2f, 0.7f, 0.4f, 0.3f, UiTheme.GetShadowColor(), 3f);
		this.DrawLine(0.8f, 0.7f, 0.6f, 0.3f, UiTheme.GetShadowColor(), 3f);
		// The gray segments leave a gap between x 0.4 and 0.6.
		this.DrawLine(0f, 0.8f, 0.4f, 0.8f, SKColors.Gray, 3f);
		this.DrawLine(0.6f, 0.8f, 1f, 0.8f, SKColors.Gray, 3f);
	}
}
