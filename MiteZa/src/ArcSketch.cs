/*
 * Draws a glyph from three accent-colored strokes, a large accent dot with a smaller transparent
 * dot at the same centre, and a red cross of two 2-pixel lines.
 */
using SkiaSharp;

internal sealed class ArcSketch : GlyphRenderer {
  protected override void Initialize() {
    var scolor = UiTheme.GetAccentColor();
    DrawLine(0.4f, 0.4f, 0.9f, 0.9f, scolor, 3);
    DrawLine(0.6f, 0.6f, 0.4f, 0.8f, scolor, 3);
    DrawLine(0.8f, 0.8f, 0.65f, 0.95f, scolor, 3);

    DrawDot(new SKPoint(0.3f, 0.3f), 0.55f, scolor, false);
    DrawDot(new SKPoint(0.3f, 0.3f), 0.25f, SKColors.Transparent, false);

    DrawLine(0.55f, 0.05f, 0.95f, 0.45f, SKColors.Red, 2);
    DrawLine(0.95f, 0.05f, 0.55f, 0.45f, SKColors.Red, 2);



  }
}
