/// <summary>
/// Paints a small icon in unit coordinates: a rectangle over the whole square in the fill color
/// shifted by 30, a triangle from the center to the bottom edge in the fill color shifted by -60,
/// then foreground lines for a shallow diagonal across and three spokes from the center.
/// </summary>
internal sealed class CurvedStrokeDrawing : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawRectangle(0, 0, 1, 1, SkiaHelpers.OffsetChannels(UiTheme.GetFillColor(), 30), false, 1);
        DrawPolygon(new SkiaSharp.SKPoint[] { new SkiaSharp.SKPoint(0.5f, 0.5f), new SkiaSharp.SKPoint(0.15f, 1), new SkiaSharp.SKPoint(0.85f, 1) }, SkiaHelpers.OffsetChannels(UiTheme.GetFillColor(), -60), false, StringPool.GetString(313769862), 1);
        DrawLine(0, 0.4f, 1, 0.6f, ForegroundColor(), 1);
        DrawLine(0.5f, 0.5f, 0.15f, 1, ForegroundColor(), 1);
        DrawLine(0.5f, 0.5f, 0.5f, 0, ForegroundColor(), 1);
        DrawLine(0.5f, 0.5f, 0.85f, 1, ForegroundColor(), 1);
    }
}
