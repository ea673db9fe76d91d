/// <summary>
/// Initializing draws a number badge, passing 7 and the theme fill color.
/// </summary>
internal sealed class ModuleSetup : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawNumberBadge(7, UiTheme.GetFillColor());
    }
}
