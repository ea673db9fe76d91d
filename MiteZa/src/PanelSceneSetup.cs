/// <summary>
/// Draws cube faces in the base color, the fill color and that fill color offset by 30.
/// </summary>
internal sealed class PanelSceneSetup : GlyphRenderer
{
	protected override void Initialize()
	{
		DrawCubeFaces(BaseColor(), UiTheme.GetFillColor(), SkiaHelpers.OffsetChannels(UiTheme.GetFillColor(), 30));
	}
}
