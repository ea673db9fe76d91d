/*
 * Draws a box outline with a notch cut from its y = 0 edge between x 0.2 and 0.8 down to 0.35. The
 * corner at (1, 0) is clipped. A small link-coloured rectangle sits in the notch and a
 * background-coloured one sits in the body.
 */
using SkiaSharp;

internal sealed class PolygonSample2 : GlyphRenderer
{
	protected override void Initialize()
	{
		SKPoint[] points = new SKPoint[8]
		{
			new SKPoint(0f, 0f),
			new SKPoint(0f, 1f),
			new SKPoint(1f, 1f),
			new SKPoint(1f, 0.2f),
			new SKPoint(0.8f, 0f),
			new SKPoint(0.8f, 0.35f),
			new SKPoint(0.2f, 0.35f),
			new SKPoint(0.2f, 0f)
		};
		DrawPolygon(points, LinkColor(), false, StringPool.GetString(313769862), 1f);
		DrawRectangle(0.55f, 0f, 0.15f, 0.25f, LinkColor(), false, 1f);
		DrawRectangle(0.2f, 0.5f, 0.6f, 0.35f, BackgroundColor(), false, 1f);
	}
}
