/*
 * Draws a half-arc glyph in the theme fill colour, then a red line at y 0.5, a rectangle in the
 * fill colour offset by 30, and the arc's outline.
 */
using SkiaSharp;

internal sealed class ArcFillSample : GlyphRenderer
{
	protected override void Initialize()
	{
		DrawArc(UiTheme.GetFillColor(), 0f, 0f, 1f, 1f, 180f, 180f, false, 1f);
		DrawLine(0f, 0.5f, 1f, 0.5f, SKColors.Red, 1f);
		DrawRectangle(0f, 0.5f, 1f, 0.5f, SkiaHelpers.OffsetColor(UiTheme.GetFillColor(), 30), false, 1f);
		DrawArcStroke(ForegroundColor(), 0f, 0f, 1f, 1f, 180f, 180f, OutlineWidth);
	}
}
