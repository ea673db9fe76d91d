/// <summary>
/// Draws three rectangles with width-1 strokes: one in the fill color offset by 30, one in the
/// foreground color and one in the background color.
/// </summary>
internal sealed class RectangleSceneSetup : GlyphRenderer
{
	protected override void Initialize()
	{
		DrawRectangle(0.25f, 0f, 0.5f, 0.8f, SkiaHelpers.OffsetChannels(UiTheme.GetFillColor(), 30), false, 1f);
		DrawRectangle(0.15f, 0.6f, 0.7f, 0.3f, ForegroundColor(), false, 1f);
		DrawRectangle(0.5f, 0.7f, 0.2f, 0.15f, BackgroundColor(), false, 1f);
	}
}
