/*
 * Draws a glyph from one theme-fill rectangle, then two rectangles and a dot centred at (0.5, 0.3)
 * in the secondary shade.
 */
using SkiaSharp;

internal sealed class ColoredBands : GlyphRenderer
{
	protected override void Initialize()
	{
		SKColor primary = UiTheme.GetFillColor();
		SKColor secondary = UiTheme.GetSecondaryShadeColor();
		DrawRectangle(0f, 0f, 1f, 0.3f, primary, false, 1f);
		DrawRectangle(0.4f, 0.3f, 0.2f, 1f, secondary, false, 1f);
		DrawDot(new SKPoint(0.5f, 0.3f), 0.5f, secondary, false);
		DrawRectangle(0f, 0.7f, 1f, 0.3f, secondary, false, 1f);
	}
}
