/*
 * Draws three layers in order: pooled text at the origin, a foreground rectangle, then a
 * shadow-colored triangle with corners (0.45, 0.45), (0.95, 0.45) and (0.7, 0.8).
 */
using SkiaSharp;

internal sealed class TriangleSymbol : GlyphRenderer
{
  protected override void Initialize()
  {
    this.DrawTextAt(this.ForegroundColor(), StringPool.GetString(313727191), 0.0f, 0.0f, 1f, false);
    this.DrawRectangle(0.1f, 0.8f, 0.8f, 0.1f, this.ForegroundColor(), false, 1f);
    this.DrawPolygon(new SKPoint[3]
    {
      new SKPoint(0.45f, 0.45f),
      new SKPoint(0.95f, 0.45f),
      new SKPoint(0.7f, 0.8f)
    }, UiTheme.GetShadowColor(), false, StringPool.GetString(313769862), 1f);
  }
}
