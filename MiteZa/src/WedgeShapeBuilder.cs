/*
 * Glyph that draws five horizontal lines in the fill color, then two polygons in the foreground
 * color, with all points in the 0 to 1 range.
 */
using SkiaSharp;

internal sealed class WedgeShapeBuilder : GlyphRenderer
{
	protected override void Initialize()
	{
		for (int i = 0; i < 5; i++)
		{
			// The rows sit at y 1, 0.82, 0.64, 0.46 and 0.28.
			DrawLine(0.15f, 1f - i * 0.18f, 1f, 1f - i * 0.18f, UiTheme.GetFillColor(), 2f);
		}
		DrawPolygon(new SKPoint[] { new SKPoint(0.9f, 0f), new SKPoint(1f, 0.1f), new SKPoint(0.5f, 0.6f), new SKPoint(0.4f, 0.5f) }, ForegroundColor(), false, StringPool.GetString(313769862), 1f);
		DrawPolygon(new SKPoint[] { new SKPoint(0.5f, 0f), new SKPoint(1f, 0f), new SKPoint(1f, 0.5f) }, ForegroundColor(), false, StringPool.GetString(313769862), 1f);
	}
}
