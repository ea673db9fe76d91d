/*
 * Draws two overlapping 0.6-size dots at x 0.3 and 0.7, with fill color channels offset by -60 and
 * +30.
 */
using SkiaSharp;

internal sealed class TwinArcsShape : GlyphRenderer
{
	protected override void Initialize()
	{
		DrawDot(new SKPoint(0.7f, 0.5f), 0.6f, SkiaHelpers.OffsetChannels(UiTheme.GetFillColor(), -60), true);
		DrawDot(new SKPoint(0.3f, 0.5f), 0.6f, SkiaHelpers.OffsetChannels(UiTheme.GetFillColor(), 30), true);
	}
}
