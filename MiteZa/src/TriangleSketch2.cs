/// <summary>
/// Draws one right-pointing triangle, tip at (0.7, 0.5), in the foreground color.
/// </summary>
internal sealed class TriangleSketch2 : GlyphRenderer
{
	protected override void Initialize()
	{
		this.DrawPolygon(new SkiaSharp.SKPoint[]
		{
			new SkiaSharp.SKPoint(0.35f, 0.25f),
			new SkiaSharp.SKPoint(0.7f, 0.5f),
			new SkiaSharp.SKPoint(0.35f, 0.75f)
		}, this.ForegroundColor(), false, StringPool.GetString(313722708), 1f);
	}
}
