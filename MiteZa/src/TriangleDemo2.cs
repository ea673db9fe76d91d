/*
 * Icon glyph showing a filled foreground triangle with an outlined rectangle drawn over it.
 */
using SkiaSharp;

internal sealed class TriangleDemo2 : GlyphRenderer
{
	protected override void Initialize()
	{
		DrawPolygon(new SKPoint[3]
		{
			new SKPoint(0.5f, 0.25f),
			new SKPoint(0.8f, 0.7f),
			new SKPoint(0.2f, 0.7f)
		}, ForegroundColor(), outline: false, StringPool.GetString(313769862), 1f);
		DrawRectangle(0.1f, 0.1f, 0.8f, 0.4f, ForegroundColor(), false, 1f);
	}
}
