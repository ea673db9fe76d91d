/*
 * Draws cube faces in the theme fill, the fill offset by 30, and the base color.
 */
using SkiaSharp;

internal sealed class ColorBandShape : GlyphRenderer
{
	protected override void Initialize()
	{
		DrawCubeFaces(UiTheme.GetFillColor(), SkiaHelpers.OffsetChannels(UiTheme.GetFillColor(), 30), BaseColor());
	}
}
