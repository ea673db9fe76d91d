/*
 * Draws two polygons in unit coordinates. The first is a slanted four-point band in the foreground
 * colour. The second is a triangle in the shadow colour. Both use the same pooled style string, no
 * rounding and width 1.
 */
using SkiaSharp;

internal sealed class CurvePathSample : GlyphRenderer
{
	protected override void Initialize()
	{
		SKPoint[] outerPoints = new SKPoint[4]
		{
			new SKPoint(0.2f, 0f),
			new SKPoint(1f, 0.75f),
			new SKPoint(1f, 0.9f),
			new SKPoint(0.2f, 0.15f)
		};
		SKColor outerColor = ForegroundColor();
		bool outerRounded = false;
		string outerStyle = StringPool.GetString(313769862);
		float outerWidth = 1f;
		DrawPolygon(outerPoints, outerColor, outerRounded, outerStyle, outerWidth);
		SKPoint[] innerPoints = new SKPoint[3]
		{
			new SKPoint(0.45f, 0.35f),
			new SKPoint(0.4f, 0.8f),
			new SKPoint(0.1f, 0.5f)
		};
		SKColor innerColor = UiTheme.GetShadowColor();
		bool innerRounded = false;
		string innerStyle = StringPool.GetString(313769862);
		float innerWidth = 1f;
		DrawPolygon(innerPoints, innerColor, innerRounded, innerStyle, innerWidth);
	}
}
