/*
 * Draws two filled dots side by side at the same height, with a shadow-colored line of width 3
 * along the bottom at y 0.95.
 */
using SkiaSharp;

internal sealed class CirclePairIcon : GlyphRenderer {
	protected override void Initialize() {
		DrawDot(new SKPoint(0.3f, 0.4f), 0.4f, UiTheme.GetFillColor(), false);
		DrawDot(new SKPoint(0.7f, 0.4f), 0.4f, UiTheme.GetFillColor(), false);
		DrawLine(0.0f, 0.95f, 1.0f, 0.95f, UiTheme.GetShadowColor(), 3.0f);
	}
}
