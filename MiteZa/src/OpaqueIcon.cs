using SkiaSharp;

internal sealed class OpaqueIcon : GlyphRenderer
{
	protected override void Initialize()
	{
		// Outline first, then the dot, so the dot is drawn over the frame.
		DrawRectangle(0f, 0f, 1f, 1f, ForegroundColor(), false, 1f);
		DrawDot(new SKPoint(0.5f, 0.5f), 0.8f, BackgroundColor(), false);
	}
}
