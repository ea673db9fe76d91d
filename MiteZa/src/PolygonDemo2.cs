/*
 * Icon glyph in unit coordinates: a square outlined in the theme fill colour, with three lines
 * spreading from one point.
 */
using System.Linq;
using SkiaSharp;

internal sealed class PolygonDemo2 : GlyphRenderer
{
	protected override void Initialize()
	{
		SKColor color = UiTheme.GetFillColor();
		DrawPolygon(new SKPoint[4]
		{
			new SKPoint(0f, 0f),
			new SKPoint(0f, 1f),
			new SKPoint(1f, 1f),
			new SKPoint(1f, 0f)
		}.ToArray(), SKColors.Transparent, outline: true, SkiaHelpers.ToHexString(color), 3f);
		// All three lines start at (0.5, 0.4).
		DrawLine(0.5f, 0.4f, 0.5f, 0f, color, 2f);
		DrawLine(0.5f, 0.4f, 1f, 0.7f, color, 2f);
		DrawLine(0.5f, 0.4f, 0f, 0.7f, color, 2f);
	}
}
