internal sealed class TenPointRing : GlyphRenderer
{
    protected override void Initialize()
    {
        // Draws a badge showing the number 10 in the theme fill colour.
        DrawNumberBadge(10, UiTheme.GetFillColor());
    }
}
