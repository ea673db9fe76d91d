using SkiaSharp;

/// <summary>
/// A single upward-pointing triangle drawn in the foreground colour.
/// </summary>
internal sealed class TriangleIcon : GlyphRenderer {
	protected override void Initialize() {
		DrawPolygon(new SKPoint[] { new SKPoint(0.25f, 0.65f), new SKPoint(0.75f, 0.65f), new SKPoint(0.5f, 0.3f) }, ForegroundColor(), false, StringPool.GetString(313722708), 1.0f);
	}
}
