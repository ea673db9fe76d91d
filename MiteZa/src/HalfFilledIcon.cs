/*
 * Draws a fill-colour polygon over the unit square's band from y 0 to 0.5, plus a 2-wide
 * primary-shade line at y 0.9.
 */
using SkiaSharp;

internal sealed class HalfFilledIcon : GlyphRenderer
{
	protected override void Initialize()
	{
		DrawPolygon(new SKPoint[4]
		{
			new SKPoint(0f, 0f),
			new SKPoint(0f, 0.5f),
			new SKPoint(1f, 0.5f),
			new SKPoint(1f, 0f)
		}, UiTheme.GetFillColor(), false, StringPool.GetString(313769862), 1f);
		DrawLine(0f, 0.9f, 0.9f, 0.9f, UiTheme.GetPrimaryShadeColor(), 2f);
	}
}
