/*
 * Draws a glyph: two fill-colored dots, the second offset by -30, above two mirrored red triangles
 * linked by a red line at height 0.8.
 */
using SkiaSharp;

internal sealed class TriangleSketch : GlyphRenderer {
  protected override void Initialize() {
    DrawDot(new SKPoint(0.25f, 0.25f), 0.8f, UiTheme.GetFillColor(), false);
    DrawDot(new SKPoint(0.75f, 0.25f), 0.8f, SkiaHelpers.OffsetColor(UiTheme.GetFillColor(), -30), false);

    var c = SKColors.Red;

    DrawPolygon(new[] { new SKPoint(0.25f, 0.65f), new SKPoint(0.25f, 0.95f), new SKPoint(0.05f, 0.8f), },
      c, false, StringPool.GetString(313769862), 1f);
    DrawPolygon(new[] { new SKPoint(0.75f, 0.65f), new SKPoint(0.75f, 0.95f), new SKPoint(0.95f, 0.8f), },
      c, false, StringPool.GetString(313769862), 1f);

    DrawLine(0.2f, 0.8f, 0.8f, 0.8f, c, 2);
  }
}
