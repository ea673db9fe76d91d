/*
 * Draws three triangles that share the edge from (0.1, 0.9) to (0.9, 0.1), filled with the theme
 * fill and with the fill offset by -60 and by +30. It then traces that shared edge in red over
 * them.
 */
using SkiaSharp;
using System.Text;

internal sealed class TriangleSet : GlyphRenderer
{
	protected override void Initialize()
	{
		DrawPolygon(new SKPoint[3]
		{
			new SKPoint(0.1f, 0.9f),
			new SKPoint(0.9f, 0.1f),
			new SKPoint(1f, 0.8f)
		}, UiTheme.GetFillColor(), true, StringPool.GetString(313722708), 1f);
		DrawPolygon(new SKPoint[3]
		{
			new SKPoint(0.1f, 0.9f),
			new SKPoint(0.9f, 0.1f),
			new SKPoint(0f, 0.3f)
		}, SkiaHelpers.OffsetChannels(UiTheme.GetFillColor(), -60), true, StringPool.GetString(313722708), 1f);
		DrawPolygon(new SKPoint[3]
		{
			new SKPoint(0.1f, 0.9f),
			new SKPoint(0.9f, 0.1f),
			new SKPoint(0.3f, 0f)
		}, SkiaHelpers.OffsetChannels(UiTheme.GetFillColor(), 30), true, StringPool.GetString(313722708), 1f);
		DrawLine(0.1f, 0.9f, 0.9f, 0.1f, SKColors.Red, 2f);
	}
}
