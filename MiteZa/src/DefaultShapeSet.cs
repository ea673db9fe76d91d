/*
 * Draws a glyph from two overlapping filled dots and two overlapping filled rectangles; the first
 * dot's fill is the theme fill color with its channels offset by 40.
 */
using SkiaSharp;

internal sealed class DefaultShapeSet : GlyphRenderer
{
	protected override void Initialize()
	{
		DrawDot(new SKPoint(0.55f, 0.33f), 0.66f, SkiaHelpers.OffsetChannels(UiTheme.GetFillColor(), 40), true);
		DrawDot(new SKPoint(0.33f, 0.5f), 0.66f, UiTheme.GetFillColor(), true);
		DrawRectangle(0.3f, 0.6f, 0.4f, 0.3f, ForegroundColor(), true, 1f);
		DrawRectangle(0.45f, 0.45f, 0.4f, 0.3f, ForegroundColor(), true, 1f);
	}
}
