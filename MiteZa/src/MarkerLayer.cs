/*
 * Draws two 0.8-size dots at height 0.5: gray at x 0.25 and dark gray at x 0.75.
 */
using SkiaSharp;

internal sealed class MarkerLayer : GlyphRenderer
{
	protected override void Initialize()
	{
		DrawDot(new SKPoint(0.25f, 0.5f), 0.8f, SKColors.Gray, false);
		DrawDot(new SKPoint(0.75f, 0.5f), 0.8f, SKColors.DarkGray, false);
	}
}
