/// <summary>
/// Draws a glyph in unit coordinates: three fill-colored dots at the corners of a right-pointing
/// triangle, then two nested triangles over them, the outer in the background color and the inner
/// in the foreground color.
/// </summary>
internal sealed class MarkerLayout : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawDot(new SkiaSharp.SKPoint(.2f, .3f), .35f, UiTheme.GetFillColor(), true);
        DrawDot(new SkiaSharp.SKPoint(.2f, .7f), .35f, UiTheme.GetFillColor(), true);
        DrawDot(new SkiaSharp.SKPoint(.8f, .5f), .35f, UiTheme.GetFillColor(), true);
        DrawPolygon([new SkiaSharp.SKPoint(.25f, .25f), new SkiaSharp.SKPoint(.25f, .75f), new SkiaSharp.SKPoint(.75f, .5f)], BackgroundColor(), false, StringPool.GetString(313769862), 1f);
        DrawPolygon([new SkiaSharp.SKPoint(.35f, .35f), new SkiaSharp.SKPoint(.35f, .66f), new SkiaSharp.SKPoint(.65f, .5f)], ForegroundColor(), false, StringPool.GetString(313769862), 1f);
    }
}
