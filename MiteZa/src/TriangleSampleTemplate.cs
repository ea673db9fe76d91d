/*
 * Draws a small icon in unit coordinates. First come two triangles in the fill color offset by +30
 * per channel, then a third triangle joining their tips in the fill color offset by −60, with the
 * flag set to true. Finally a red line of width 2 is drawn along the short edge between the tips
 * at (0.8, 0.1) and (0.9, 0.2).
 */
using SkiaSharp;

internal sealed class TriangleSampleTemplate : GlyphRenderer
{
	protected override void Initialize()
	{
		SKPoint[] points = new SKPoint[3]
		{
			new SKPoint(0.1f, 0.9f),
			new SKPoint(0.8f, 0.1f),
			new SKPoint(0.1f, 0.1f)
		};
		SKColor lineColor = SkiaHelpers.OffsetChannels(UiTheme.GetFillColor(), 30);
		string name = StringPool.GetString(313722708);
		DrawPolygon(points, lineColor, false, name, 1f);
		SKPoint[] points2 = new SKPoint[3]
		{
			new SKPoint(0.1f, 0.9f),
			new SKPoint(0.9f, 0.9f),
			new SKPoint(0.9f, 0.2f)
		};
		SKColor lineColor2 = SkiaHelpers.OffsetChannels(UiTheme.GetFillColor(), 30);
		string name2 = StringPool.GetString(313722708);
		DrawPolygon(points2, lineColor2, false, name2, 1f);
		SKPoint[] points3 = new SKPoint[3]
		{
			new SKPoint(0.1f, 0.9f),
			new SKPoint(0.8f, 0.1f),
			new SKPoint(0.9f, 0.2f)
		};
		SKColor lineColor3 = SkiaHelpers.OffsetChannels(UiTheme.GetFillColor(), -60);
		string name3 = StringPool.GetString(313722708);
		DrawPolygon(points3, lineColor3, true, name3, 1f);
		DrawLine(0.8f, 0.1f, 0.9f, 0.2f, SKColors.Red, 2f);
	}
}
