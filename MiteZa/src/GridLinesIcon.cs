/*
 * Draws two stacked rectangles in the foreground color, two vertical lines inside the lower one,
 * and then a checkmark at 0, 0.
 */
#pragma warning disable CS0109

using SkiaSharp;


internal sealed class GridLinesIcon : GlyphRenderer
{
	protected override void Initialize()
	{
		SKColor color = ForegroundColor();
		DrawRectangle(0.1F, 0.1F, 0.8F, 0.2F, color, true, 2F);
		DrawRectangle(0.2F, 0.3F, 0.6F, 0.65F, color, true, 2F);
		DrawLine(0.4F, 0.5F, 0.4F, 0.8F, color, 2F);
		DrawLine(0.6F, 0.5F, 0.6F, 0.8F, color, 2F);
		DrawCheckmark(0F, 0F);
	}
}
