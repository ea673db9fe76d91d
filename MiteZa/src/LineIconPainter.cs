/*
 * Paints an icon in unit coordinates: three horizontal thick lines at heights 0.3, 0.6 and 0.9,
 * ending at x 0.7, 0.5 and 0.9, plus a thicker vertical line at x 0.15, all with outline and
 * shadow colors.
 */
using SkiaSharp;

internal sealed class LineIconPainter : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawThickLine(UiTheme.GetOutlineColor(), UiTheme.GetShadowColor(), new SKPoint(0.1f, 0.3f), new SKPoint(0.7f, 0.3f), 0.2f, 0.15f);
        DrawThickLine(UiTheme.GetOutlineColor(), UiTheme.GetShadowColor(), new SKPoint(0.1f, 0.6f), new SKPoint(0.5f, 0.6f), 0.2f, 0.15f);
        DrawThickLine(UiTheme.GetOutlineColor(), UiTheme.GetShadowColor(), new SKPoint(0.1f, 0.9f), new SKPoint(0.9f, 0.9f), 0.2f, 0.15f);
        DrawThickLine(UiTheme.GetOutlineColor(), UiTheme.GetShadowColor(), new SKPoint(0.15f, 0.15f), new SKPoint(0.15f, 0.85f), 0.3f, 0.3f);
    }
}
