/// <summary>
/// Draws a triangle marker: two width-4 shadow lines join the apex to both base corners, and
/// outline-colored dots are then drawn on all three points.
/// </summary>
internal sealed class MarkerOverlay2 : GlyphRenderer
{
	protected override void Initialize()
	{
		DrawLine(0.5f, 0.2f, 0.2f, 0.7f, UiTheme.GetShadowColor(), 4);
		DrawLine(0.8f, 0.7f, 0.2f, 0.7f, UiTheme.GetShadowColor(), 4);
		DrawDot(new SkiaSharp.SKPoint(0.5f, 0.2f), 0.4f, UiTheme.GetOutlineColor(), false);
		DrawDot(new SkiaSharp.SKPoint(0.2f, 0.7f), 0.4f, UiTheme.GetOutlineColor(), false);
		DrawDot(new SkiaSharp.SKPoint(0.8f, 0.7f), 0.4f, UiTheme.GetOutlineColor(), false);
	}
}
