/*
 * Draws a highlight-coloured triangle with its apex at top centre and text in the foreground
 * colour near its middle.
 */
using SkiaSharp;
using System.Text;

internal sealed class TriangleShape : GlyphRenderer
{
	protected override void Initialize()
	{
		DrawPolygon(new SKPoint[3]
		{
			new SKPoint(0.5f, 0f),
			new SKPoint(0.95f, 0.95f),
			new SKPoint(0.05f, 0.95f)
		}, HighlightColor(), true, StringPool.GetString(313722708), 1f);
		DrawTextAt(ForegroundColor(), StringPool.GetString(313732910), 0.45f, 0.3f, 1f, true);
	}
}
