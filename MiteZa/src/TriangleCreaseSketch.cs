/// <summary>
/// Draws a theme-filled triangle, then three width-3 lines in the crease colour: the two slanted
/// edges and one interior line, all meeting at (0.5, 0.9).
/// </summary>
internal sealed class TriangleCreaseSketch : GlyphRenderer
{
    protected override void Initialize()
    {
        SkiaSharp.SKPoint[] ps = [new(.1f, .1f), new(.9f, .1f), new(.5f, .9f)];
        DrawPolygon(ps, UiTheme.GetFillColor(), false, "1337", 1);
        DrawLine(.1f, .1f, .5f, .9f, PrintSession.GetAppSettings().SupportedCreaseColor, 3);
        DrawLine(.9f, .1f, .5f, .9f, PrintSession.GetAppSettings().SupportedCreaseColor, 3);
        DrawLine(.6f, .1f, .5f, .9f, PrintSession.GetAppSettings().SupportedCreaseColor, 3);
    }
}
