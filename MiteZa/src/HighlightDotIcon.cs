/*
 * Draws one centred dot of size 0.9 in the theme fill colour offset by 30 per channel.
 */
using SkiaSharp;

internal sealed class HighlightDotIcon : GlyphRenderer
{
	protected override void Initialize()
	{
		DrawDot(new SKPoint(0.5f, 0.5f), 0.9f, SkiaHelpers.OffsetChannels(UiTheme.GetFillColor(), 30), true);
	}
}
