/*
 * Draws a figure in 0 to 1 unit coordinates. The figure is a five-point outline with one corner
 * cut diagonally, filled in the background colour, with foreground lines drawn over it.
 */
using SkiaSharp;

internal sealed class CurveTestPattern : GlyphRenderer
{
	protected override void Initialize()
	{
		SKPoint[] pts = new SKPoint[5]
		{
			new SKPoint(0.1f, 0f),
			new SKPoint(0.1f, 1f),
			new SKPoint(0.9f, 1f),
			new SKPoint(0.9f, 0.3f),
			new SKPoint(0.6f, 0f)
		};
		DrawPolygon(pts, BackgroundColor(), true, StringPool.GetString(313722127), 1f);
		// These two lines meet the diagonal from (0.6, 0) to (0.9, 0.3) and close off the cut
		// corner; the next four are evenly spaced from y 0.4 to 0.7.
		DrawLine(0.6f, 0f, 0.6f, 0.3f, ForegroundColor(), OutlineWidth);
		DrawLine(0.6f, 0.3f, 0.9f, 0.3f, ForegroundColor(), OutlineWidth);
		DrawLine(0.3f, 0.4f, 0.7f, 0.4f, ForegroundColor(), OutlineWidth);
		DrawLine(0.3f, 0.5f, 0.7f, 0.5f, ForegroundColor(), OutlineWidth);
		DrawLine(0.3f, 0.6f, 0.7f, 0.6f, ForegroundColor(), OutlineWidth);
		DrawLine(0.3f, 0.7f, 0.7f, 0.7f, ForegroundColor(), OutlineWidth);
	}
}
