/// <summary>
/// Draws cube faces in the theme fill colour and two channel-offset variants of it (by 60 and 30),
/// then a pooled text string in the foreground colour.
/// </summary>
internal sealed class DefaultLayoutSetup : GlyphRenderer
{
	protected override void Initialize()
	{
		DrawCubeFaces(SkiaHelpers.OffsetChannels(UiTheme.GetFillColor(), 60), UiTheme.GetFillColor(), SkiaHelpers.OffsetChannels(UiTheme.GetFillColor(), 30));
		DrawTextAt(ForegroundColor(), StringPool.GetString(313764406), 0f, 0.05f, 1.5f, false);
	}
}
