/// <summary>
/// Icon showing a number badge in the theme's fill color.
/// </summary>
internal sealed class RulerSample : GlyphRenderer
{
    protected override void Initialize()
    {
        // Draws the number badge at size 18 in the theme's fill color.
        DrawNumberBadge(18, UiTheme.GetFillColor());
    }
}
