/*
 * Draws a glyph of two joined 4-wide strokes, a base line and a dot at the strokes' start, all in
 * the theme's empty color.
 */
using SkiaSharp;

internal sealed class ArrowIcon2 : GlyphRenderer
{
	protected override void Initialize()
	{
		SKColor color = UiTheme.GetEmptyColor();
		DrawLine(0.7f, 0.2f, 0.35f, 0.5f, color, 4f);
		DrawLine(0.35f, 0.5f, 0.35f, 1f, color, 4f);
		DrawLine(0f, 0.95f, 0.7f, 0.95f, color, 4f);
		DrawDot(new SKPoint(0.7f, 0.2f), 0.4f, color, false);
	}
}
