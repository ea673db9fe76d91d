/*
 * Draws a foreground dot crossed by a plus sign in the background color, in unit coordinates.
 */
using SkiaSharp;

internal sealed class CrossSymbol : GlyphRenderer
{
  protected override void Initialize()
  {
    SKColor c = this.BackgroundColor();
    this.DrawDot(new SKPoint(0.5f, 0.5f), 0.9f, this.ForegroundColor(), false);
    this.DrawLine(0.3f, 0.5f, 0.7f, 0.5f, c, 2f);
    this.DrawLine(0.5f, 0.3f, 0.5f, 0.7f, c, 2f);
  }
}
