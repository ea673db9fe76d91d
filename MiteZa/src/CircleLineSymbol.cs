/*
 * Draws a glyph in unit coordinates: a ring centered at (0.5, 0.5) and a vertical stroke with a
 * gap between 0.3 and 0.4.
 */
using SkiaSharp;

internal sealed class CircleLineSymbol : GlyphRenderer
{
  protected override void Initialize()
  {
    this.DrawRing(new SKPoint(0.5f, 0.5f), 0.8f, this.BackgroundColor(), 2f);
    this.DrawLine(0.5f, 0.8f, 0.5f, 0.4f, this.BackgroundColor(), 2f);
    this.DrawLine(0.5f, 0.2f, 0.5f, 0.3f, this.BackgroundColor(), 2f);
  }
}
