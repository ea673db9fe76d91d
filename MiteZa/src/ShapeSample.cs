/*
 * Draws a foreground-coloured rectangle and a triangle whose apex at (0.5, 0.5) lies inside the
 * rectangle and whose base lies on x = 0.9.
 */
using System.Linq;
using SkiaSharp;

internal sealed class ShapeSample : GlyphRenderer
{
	protected override void Initialize()
	{
		SKColor colorPaint = ForegroundColor();
		DrawRectangle(0.1f, 0.2f, 0.5f, 0.6f, colorPaint, false, 1f);
		SKPoint[] arr = new SKPoint[3]
		{
			new SKPoint(0.5f, 0.5f),
			new SKPoint(0.9f, 0.8f),
			new SKPoint(0.9f, 0.2f)
		};
		DrawPolygon(arr.ToArray(), colorPaint, false, StringPool.GetString(313769862), 1f);
	}
}
