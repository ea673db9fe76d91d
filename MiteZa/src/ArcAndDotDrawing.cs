/*
 * Paints a theme-colored dot at the center, then a red 180-degree arc over it.
 */
using SkiaSharp;

internal sealed class ArcAndDotDrawing : GlyphRenderer {

	protected override void Initialize() {
		DrawDot(new SKPoint(0.5f, 0.5f), 0.8f, UiTheme.GetFillColor(), false);
		DrawArc(SKColors.Red, 0.1f, 0.1f, 0.8f, 0.8f, 0.0f, 180.0f, false, 1f);
	}
}
