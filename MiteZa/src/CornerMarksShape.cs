/*
 * Draws a glyph from two corner triangles in the theme fill color, an outline-colored dot and a
 * thick diagonal line in the outline and shadow colors.
 */
using SkiaSharp;

internal sealed class CornerMarksShape : GlyphRenderer
{
	protected override void Initialize()
	{
		SKPoint[] ps = new SKPoint[3]
		{
			new SKPoint(0.55f, 0f),
			new SKPoint(1f, 0f),
			new SKPoint(1f, 0.45f)
		};
		SKColor s = UiTheme.GetFillColor();
		DrawPolygon(ps, s, false, string.Empty, 1f);
		// This is the same triangle as ps with each point's x and y swapped, which mirrors it into
		// the opposite corner.
		SKPoint[] ps2 = new SKPoint[3]
		{
			new SKPoint(0f, 0.55f),
			new SKPoint(0f, 1f),
			new SKPoint(0.45f, 1f)
		};
		SKColor s2 = UiTheme.GetFillColor();
		DrawPolygon(ps2, s2, false, string.Empty, 1f);
		DrawDot(new SKPoint(0.47f, 0.47f), 0.5f, UiTheme.GetOutlineColor(), false);
		DrawThickLine(UiTheme.GetOutlineColor(), UiTheme.GetShadowColor(), new SKPoint(0.75f, 0.25f), new SKPoint(0.25f, 0.75f), 0.3f, 0.3f);
	}
}
