/*
 * Draws a six-point outline in the fill color, then draws its lower notch triangle, which shares
 * three of those vertices, in pale violet red.
 */
using SkiaSharp;

internal sealed class PolygonIcon2 : GlyphRenderer
{
	protected override void Initialize()
	{
		SKPoint[] outline = new SKPoint[]
		{
			new SKPoint(0f, 0f),
			new SKPoint(0f, 0.5f),
			new SKPoint(0.25f, 0.9f),
			new SKPoint(0.6f, 0.5f),
			new SKPoint(1f, 0.5f),
			new SKPoint(1f, 0f)
		};
		DrawPolygon(outline, UiTheme.GetFillColor(), false, StringPool.GetString(313769862), 1f);

		SKPoint[] notch = new SKPoint[]
		{
			new SKPoint(0f, 0.5f),
			new SKPoint(0.25f, 0.9f),
			new SKPoint(0.6f, 0.5f)
		};
		DrawPolygon(notch, SKColors.PaleVioletRed, false, StringPool.GetString(313769862), 1f);
	}
}
