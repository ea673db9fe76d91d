/*
 * Draws a filled five-point polygon across the top of the unit box and two small squares near the
 * bottom. Each square is drawn twice: once in the settings' ZMinimaColor and once in the
 * foreground colour at OutlineWidth.
 */
using SkiaSharp;

internal sealed class LogoShapes : GlyphRenderer
{
protected override void Initialize()
{
DrawPolygon(new[]
{
new SKPoint(0f, 0f), new SKPoint(1f, 0f), new SKPoint(0.75f, 0.8f), new SKPoint(0.5f, 0.3f),
new SKPoint(0.25f, 0.8f)
}, UiTheme.GetFillColor(), false, StringPool.GetString(313769862), 1f);

DrawRectangle(0.15f, 0.7f, 0.2f, 0.2f, PrintSession.GetAppSettings().ZMinimaColor, false, 1f); DrawRectangle(0.65f, 0.7f, 0.2f, 0.2f, PrintSession.GetAppSettings().ZMinimaColor, false, 1f);
DrawRectangle(0.15f, 0.7f, 0.2f, 0.2f, ForegroundColor(), true, OutlineWidth); DrawRectangle(0.65f, 0.7f, 0.2f, 0.2f, ForegroundColor(), true, OutlineWidth);
}
}
