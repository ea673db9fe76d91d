/*
 * Draws a square outline from 0.2 to 0.8 on both axes in the foreground color, passing a pooled
 * string to the polygon call.
 */
using SkiaSharp;

internal sealed class SquareOutlineSymbol : GlyphRenderer
{
  protected override void Initialize()
  {
    this.DrawPolygon(new SKPoint[4]
    {
      new SKPoint(0.2f, 0.2f),
      new SKPoint(0.8f, 0.2f),
      new SKPoint(0.8f, 0.8f),
      new SKPoint(0.2f, 0.8f)
    }, this.ForegroundColor(), false, StringPool.GetString(313769862), 1f);
  }
}
