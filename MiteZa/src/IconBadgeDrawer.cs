/// <summary>
/// Draws its glyph as a single number badge, passing 14 and the theme fill colour.
/// </summary>
internal sealed class IconBadgeDrawer : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawNumberBadge(14, UiTheme.GetFillColor());
    }
}
