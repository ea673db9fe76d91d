/*
 * Draws a glyph in unit coordinates: a C-shaped outline open to the right, with a dot sized 0.5
 * placed in its gap, both in the theme shadow color.
 */
using SkiaSharp;

sealed class SupportShapeTemplate : GlyphRenderer
{
  protected override void Initialize()
  {
    DrawPolygon(new SKPoint[]
    {
      new SKPoint(0f, 0f),
      new SKPoint(0.9f, 0f),
      new SKPoint(0.9f, 0.2f),
      new SKPoint(0.2f, 0.2f),
      new SKPoint(0.2f, 0.7f),
      new SKPoint(0.9f, 0.7f),
      new SKPoint(0.9f, 0.9f),
      new SKPoint(0f, 0.9f),
    }, UiTheme.GetShadowColor(), false, StringPool.GetString(313769862), 1f);
    DrawDot(new SKPoint(0.6f, 0.5f), 0.5f, UiTheme.GetShadowColor(), false);
  }
}
