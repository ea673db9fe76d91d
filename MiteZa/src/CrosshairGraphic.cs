/// <summary>
/// Draws a dot at (0.5, 0.5), then a horizontal line whose left half is overdrawn in red.
/// </summary>
internal sealed class CrosshairGraphic : GlyphRenderer {
	protected override void Initialize() {
		DrawDot(new SkiaSharp.SKPoint(0.5f, 0.5f), 0.8f, UiTheme.GetFillColor(), false);
		DrawLine(0.1f, 0.5f, 0.9f, 0.5f, BackgroundColor(), 1f);
		DrawLine(0.1f, 0.5f, 0.5f, 0.5f, SkiaSharp.SKColors.Red, 1f);
	}
}
