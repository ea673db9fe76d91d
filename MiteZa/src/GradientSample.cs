/*
 * Draws a gray oval, then two centred dots, background-coloured at 0.55 and gray at 0.35, leaving
 * a band between them.
 */
using SkiaSharp;

internal sealed class GradientSample : GlyphRenderer
{
	protected override void Initialize()
	{
		DrawFilledOval(SKColors.Gray, 0f, 0.15f, 1f, 0.7f);
		DrawDot(new SKPoint(0.5f, 0.5f), 0.55f, BackgroundColor(), false);
		DrawDot(new SKPoint(0.5f, 0.5f), 0.35f, SKColors.Gray, false);
	}
}
