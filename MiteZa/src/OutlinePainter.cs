/// <summary>
/// Draws a number badge with argument 15 in the theme fill colour.
/// </summary>
internal sealed class OutlinePainter : GlyphRenderer
{
    protected override void Initialize()
    {
        this.DrawNumberBadge(15, UiTheme.GetFillColor());
    }
}
