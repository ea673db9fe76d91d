/*
 * Draws a gray arc, a triangle near its right side and then the dot ring, each call setting its
 * own stroke width.
 */
#pragma warning disable CS0109

using SkiaSharp;


internal sealed class GrayArcIcon : GlyphRenderer
{
	protected override void Initialize()
	{
		SKColor color = SKColors.Gray;
		DrawArcStroke(color, 0.2F, 0.2F, 0.6F, 0.6F, 90F, 270F, 2F);
		DrawPolygon(new SKPoint[3]
		{
			new SKPoint(0.6F, 0.5F),
			new SKPoint(1F, 0.5F),
			new SKPoint(0.8F, 0.8F)
		}, color, false, StringPool.GetString(313769862), 1F);
		DrawDotRing();
	}
}
