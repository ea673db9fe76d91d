/// <summary>
/// Draws two rectangles in unit coordinates: a smaller one in the theme fill colour, then a larger
/// one in the shadow colour.
/// </summary>
internal sealed class BadgeIconShape : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawRectangle(0.25f, 0.25f, 0.5f, 0.5f, UiTheme.GetFillColor(), true, 2f);
        DrawRectangle(0.1f, 0.1f, 0.8f, 0.8f, UiTheme.GetShadowColor(), true, 2f);
    }
}
