/// <summary>
/// Draws prism faces in the theme fill colour, two of them shifted by channel offsets of 60 and 30.
/// </summary>
internal sealed class SupportDefaults : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawPrismFaces(SkiaHelpers.OffsetChannels(UiTheme.GetFillColor(), 60),
          UiTheme.GetFillColor(),
          SkiaHelpers.OffsetChannels(UiTheme.GetFillColor(), 30));
    }
}
