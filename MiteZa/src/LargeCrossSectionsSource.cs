/// <summary>
/// Draws a glyph in unit coordinates. First comes a filled diamond with corners at (0.5,0),
/// (0.9,0.5), (0.5,1) and (0.1,0.5). Then two fuchsia horizontal lines run across the full width at
/// y 0.4 and y 0.6, drawn after the diamond.
/// </summary>
internal sealed class LargeCrossSectionsSource : GlyphRenderer
{
    protected override void Initialize()
    {
        this.DrawPolygon(new SkiaSharp.SKPoint[] { new SkiaSharp.SKPoint(0.5f, 0), new SkiaSharp.SKPoint(0.9f, 0.5f), new SkiaSharp.SKPoint(0.5f, 1), new SkiaSharp.SKPoint(0.1f, 0.5f) }, UiTheme.GetFillColor(), false, StringPool.GetString(313769862), 1f);
        this.DrawLine(0f, 0.4f, 1f, 0.4f, SkiaSharp.SKColors.Fuchsia, 1.5f);
        this.DrawLine(0f, 0.6f, 1f, 0.6f, SkiaSharp.SKColors.Fuchsia, 1.5f);
    }
}
