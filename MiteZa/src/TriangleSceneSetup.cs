/*
 * Draws a red triangle outline with stroke width 2, then the base renderer's slashes.
 */
using SkiaSharp;

internal sealed class TriangleSceneSetup : GlyphRenderer
{
	protected override void Initialize()
	{
		SKPoint[] points = new SKPoint[3]
		{
			new SKPoint(0.1f, 0.1f),
			new SKPoint(0.9f, 0.9f),
			new SKPoint(0.1f, 0.95f)
		};
		DrawOutlinePolygon(points, SKColors.Red, 2f);
		DrawSlashes();
	}
}
