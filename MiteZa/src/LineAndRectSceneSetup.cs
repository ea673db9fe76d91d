/// <summary>
/// Draws a horizontal shadow-colored line and a fill-colored rectangle, both at width 2.
/// </summary>
internal sealed class LineAndRectSceneSetup : GlyphRenderer
{
	protected override void Initialize()
	{
		DrawLine(0.1f, 0.1f, 0.9f, 0.1f, UiTheme.GetShadowColor(), 2f);
		DrawRectangle(0.25f, 0.25f, 0.5f, 0.5f, UiTheme.GetFillColor(), true, 2f);
	}
}
