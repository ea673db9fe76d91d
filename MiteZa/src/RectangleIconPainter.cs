/// <summary>
/// Draws cube faces in the theme fill colour, the base colour, and the fill colour passed through
/// OffsetChannels with 30.
/// </summary>
internal sealed class RectangleIconPainter : GlyphRenderer
{
	protected override void Initialize()
	{
		DrawCubeFaces(UiTheme.GetFillColor(), BaseColor(), SkiaHelpers.OffsetChannels(UiTheme.GetFillColor(), 30));
	}
}
