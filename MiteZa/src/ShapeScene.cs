/// <summary>
/// Draws an icon in fractional coordinates: an outlined rectangle and three filled ovals in the
/// theme outline color, one with channels offset by 50.
/// </summary>
internal sealed class ShapeScene : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawRectangle(0.1f, 0.3f, 0.8f, 0.4f, UiTheme.GetOutlineColor(), false, 1);
        DrawFilledOval(UiTheme.GetOutlineColor(), 0.1f, 0.5f, 0.8f, 0.4f);
        DrawFilledOval(SkiaHelpers.OffsetChannels(UiTheme.GetOutlineColor(), 50), 0.1f, 0.1f, 0.8f, 0.4f);
        DrawFilledOval(UiTheme.GetOutlineColor(), 0.2f, 0.2f, 0.6f, 0.2f);
    }
}
