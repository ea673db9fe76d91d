/*
 * Draws three filled dots in the theme fill colour, two on the right and one on the left. It then
 * draws a right-pointing triangle in the background colour and a smaller one in the foreground
 * colour.
 */
using SkiaSharp;

internal sealed class CircleTriangleIconPainter : GlyphRenderer
{
	protected override void Initialize()
	{
		DrawDot(new SKPoint(0.8f, 0.3f), 0.35f, UiTheme.GetFillColor(), true);
		DrawDot(new SKPoint(0.8f, 0.7f), 0.35f, UiTheme.GetFillColor(), true);
		DrawDot(new SKPoint(0.19999999f, 0.5f), 0.35f, UiTheme.GetFillColor(), true);
		DrawPolygon(new SKPoint[3]
		{
			new SKPoint(0.25f, 0.25f),
			new SKPoint(0.25f, 0.75f),
			new SKPoint(0.75f, 0.5f)
		}, BackgroundColor(), false, StringPool.GetString(313769862), 1f);
		// Drawn after the larger triangle so it lies on top, with its corners inside the first one
		// (0.35–0.65 against 0.25–0.75).
		DrawPolygon(new SKPoint[3]
		{
			new SKPoint(0.35f, 0.35f),
			new SKPoint(0.35f, 0.66f),
			new SKPoint(0.65f, 0.5f)
		}, ForegroundColor(), false, StringPool.GetString(313769862), 1f);
	}
}
