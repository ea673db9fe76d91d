/*
 * Draws two overlapping gray rectangles, the first passing true where the second passes false,
 * then a dot ring.
 */
using SkiaSharp;

internal sealed class ArcSample : GlyphRenderer
{
	protected override void Initialize()
	{
		SKColor color = SKColors.Gray;
		DrawRectangle(0.2f, 0f, 0.6f, 0.8f, color, true, 2f);
		DrawRectangle(0f, 0.2f, 0.6f, 0.8f, color, false, 2f);
		DrawDotRing();
	}
}
