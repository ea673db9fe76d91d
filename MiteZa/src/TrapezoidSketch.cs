/// <summary>
/// Draws a rectangle spanning x 0 to 0.8 and y 0.2 to 1 in the highlight color. A shadow-colored
/// parallelogram is then drawn over its bottom edge, reaching up to y 0.6. A forest-green cross
/// goes on top near (0.75, 0.25).
/// </summary>
internal sealed class TrapezoidSketch : GlyphRenderer
{
	protected override void Initialize()
	{
		SkiaSharp.SKPoint[] points = new SkiaSharp.SKPoint[]
		{
			new SkiaSharp.SKPoint(0f, 0.2f),
			new SkiaSharp.SKPoint(0f, 1f),
			new SkiaSharp.SKPoint(0.8f, 1f),
			new SkiaSharp.SKPoint(0.8f, 0.2f)
		};
		SkiaSharp.SKPoint[] array = new SkiaSharp.SKPoint[]
		{
			new SkiaSharp.SKPoint(0f, 1f),
			new SkiaSharp.SKPoint(0.8f, 1f),
			new SkiaSharp.SKPoint(1f, 0.6f),
			new SkiaSharp.SKPoint(0.2f, 0.6f)
		};
		this.DrawPolygon(points, this.HighlightColor(), false, StringPool.GetString(313769862), 1f);
		this.DrawPolygon(array, this.ShadowColor(), false, StringPool.GetString(313769862), 1f);
		this.DrawCross(0.75f, 0.25f, SkiaSharp.SKColors.ForestGreen, 3f);
	}
}
