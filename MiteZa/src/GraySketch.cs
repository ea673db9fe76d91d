/// <summary>
/// Draws a gray glyph in unit coordinates: two arc strokes with identical bounds and the same 105
/// value, whose other angle arguments, 75 and 255, lie 180 degrees apart, plus two mirrored
/// triangles based on the y = 0.5 line at the left and right edges.
/// </summary>
internal sealed class GraySketch : GlyphRenderer
{
	protected override void Initialize()
	{
		SkiaSharp.SKColor fillColor = SkiaSharp.SKColors.Gray;
		this.DrawArcStroke(fillColor, 0.2f, 0.2f, 0.6f, 0.6f, 75f, 105f, 2f);
		this.DrawArcStroke(fillColor, 0.2f, 0.2f, 0.6f, 0.6f, 255f, 105f, 2f);
		this.DrawPolygon(new SkiaSharp.SKPoint[]
		{
			new SkiaSharp.SKPoint(0f, 0.5f),
			new SkiaSharp.SKPoint(0.4f, 0.5f),
			new SkiaSharp.SKPoint(0.2f, 0.2f)
		}, fillColor, false, StringPool.GetString(313769862), 1f);
		this.DrawPolygon(new SkiaSharp.SKPoint[]
		{
			new SkiaSharp.SKPoint(0.6f, 0.5f),
			new SkiaSharp.SKPoint(1f, 0.5f),
			new SkiaSharp.SKPoint(0.8f, 0.8f)
		}, fillColor, false, StringPool.GetString(313769862), 1f);
	}
}
