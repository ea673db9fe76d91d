/*
 * Draws a glyph in 0-to-1 coordinates: a filled gray rectangle, then a four-point band and a
 * triangle at the x = 1, y = 0 corner, both drawn in the theme fill color.
 */
using SkiaSharp;

internal sealed class ShapeDemo : GlyphRenderer
{
	protected override void Initialize()
	{
		DrawRectangle(0.2f, 0.2f, 0.6f, 0.6f, SKColors.Gray, true, 1f);
		DrawPolygon(new SKPoint[4]
		{
			new SKPoint(0.9f, 0f),
			new SKPoint(1f, 0.1f),
			new SKPoint(0.5f, 0.6f),
			new SKPoint(0.4f, 0.5f)
		}, UiTheme.GetFillColor(), false, StringPool.GetString(313769862), 1f);
		DrawPolygon(new SKPoint[3]
		{
			new SKPoint(0.5f, 0f),
			new SKPoint(1f, 0f),
			new SKPoint(1f, 0.5f)
		}, UiTheme.GetFillColor(), false, StringPool.GetString(313769862), 1f);
	}
}
