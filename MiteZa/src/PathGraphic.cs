/*
 * Draws a polyline from (0.1, 0.1) to (0.5, 0.3) to (0.5, 0.8) to (0.9, 0.9) in fill color at
 * width 2. It adds foreground dots of radius 0.25 on the first three points only, so the end point
 * gets none.
 */
using SkiaSharp;

internal sealed class PathGraphic : GlyphRenderer
{
	protected override void Initialize()
	{
		float lineWidth = 2f;
		float dotRadius = 0.25f;
		DrawLine(0.1f, 0.1f, 0.5f, 0.3f, UiTheme.GetFillColor(), lineWidth);
		DrawLine(0.5f, 0.3f, 0.5f, 0.8f, UiTheme.GetFillColor(), lineWidth);
		DrawLine(0.5f, 0.8f, 0.9f, 0.9f, UiTheme.GetFillColor(), lineWidth);
		DrawDot(new SKPoint(0.1f, 0.1f), dotRadius, ForegroundColor(), false);
		DrawDot(new SKPoint(0.5f, 0.3f), dotRadius, ForegroundColor(), false);
		DrawDot(new SKPoint(0.5f, 0.8f), dotRadius, ForegroundColor(), false);
	}
}
