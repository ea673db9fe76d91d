/// <summary>
/// Its glyph is one DrawNumberBadge call with 8 and the theme fill color.
/// </summary>
internal sealed class SingleBandSample : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawNumberBadge(8, UiTheme.GetFillColor());
    }
}
