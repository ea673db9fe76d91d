/// <summary>
/// Draws a cube glyph from the theme fill colour, with two faces offset by 60 and 30 through
/// OffsetChannels.
/// </summary>
internal sealed class TimedRangeCommand
  : GlyphRenderer
{
  protected override void Initialize()
  {
    DrawCubeFaces(SkiaHelpers.OffsetChannels(UiTheme.GetFillColor(), 60), UiTheme.GetFillColor(), SkiaHelpers.OffsetChannels(UiTheme.GetFillColor(), 30));
  }
}
