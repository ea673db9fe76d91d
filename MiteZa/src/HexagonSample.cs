/// <summary>
/// Passes 6 and the theme fill color to DrawNumberBadge.
/// </summary>
internal sealed class HexagonSample : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawNumberBadge(6, UiTheme.GetFillColor());
    }
}
