/*
 * Draws a glyph from a fill rectangle, an outline line bent at (0.35, 0.5), a shadow line along y
 * 0.95, and a foreground cross centred at (0.2, 0.2).
 */
using SkiaSharp;

internal sealed class LineDiagram : GlyphRenderer
{
	protected override void Initialize()
	{
		DrawRectangle(0.5f, 0f, 0.5f, 0.4f, UiTheme.GetFillColor(), false, 1f);
		DrawLine(0.5f, 0.4f, 0.35f, 0.5f, UiTheme.GetOutlineColor(), 3f);
		DrawLine(0.35f, 0.5f, 0.35f, 1f, UiTheme.GetOutlineColor(), 3f);
		DrawLine(0f, 0.95f, 0.7f, 0.95f, UiTheme.GetShadowColor(), 3f);
		DrawLine(0.2f, 0f, 0.2f, 0.4f, ForegroundColor(), 3f);
		DrawLine(0f, 0.2f, 0.4f, 0.2f, ForegroundColor(), 3f);
	}
}
