/// <summary>
/// Draws three rectangles in the theme shadow colour at fixed fractional coordinates, each passing
/// false and 1 as trailing arguments.
/// </summary>
internal sealed class RectanglePainter2 : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawRectangle(0, 0, 0.3F, 0.5F, UiTheme.GetShadowColor(), false, 1F);
        DrawRectangle(0, 0.6F, 0.6F, 0.5F, UiTheme.GetShadowColor(), false, 1F);
        DrawRectangle(0.7F, 0.3F, 0.3F, 0.8F, UiTheme.GetShadowColor(), false, 1F);
    }
}
