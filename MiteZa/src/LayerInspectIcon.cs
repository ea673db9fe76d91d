/*
 * Draws five fill-colour lines spaced 0.18 apart from y 1 down to 0.28, then a diagonal foreground
 * line and a background oval painted over a foreground oval.
 */
using SkiaSharp;

internal sealed class JobPropertiesPanel : GlyphRenderer
{
	protected override void Initialize()
	{
		for (int i = 0; i < 5; i++)
		{
			DrawLine(0.15f, 1f - i * 0.18f, 1f, 1f - i * 0.18f, UiTheme.GetFillColor(), 2f);
		}
		DrawLine(0.9f, 0.9f, 0.6f, 0.6f, ForegroundColor(), 2f);
		DrawFilledOval(ForegroundColor(), 0.2f, 0.2f, 0.6f, 0.6f);
		DrawFilledOval(BackgroundColor(), 0.3f, 0.3f, 0.4f, 0.4f);
	}
}
