/// <summary>
/// On initialization, calls DrawNumberBadge with the value 2 and the theme's current fill color.
/// </summary>
internal sealed class DefaultStage : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawNumberBadge(2, UiTheme.GetFillColor());
    }
}
