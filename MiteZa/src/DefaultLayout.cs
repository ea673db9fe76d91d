/// <summary>
/// At initialization, draws cube faces in the theme's secondary shade, once unchanged and twice
/// passed through OffsetChannels with 60 and 30.
/// </summary>
internal sealed class DefaultLayout : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawCubeFaces(SkiaHelpers.OffsetChannels(UiTheme.GetSecondaryShadeColor(), 60), UiTheme.GetSecondaryShadeColor(), SkiaHelpers.OffsetChannels(UiTheme.GetSecondaryShadeColor(), 30));
    }
}
