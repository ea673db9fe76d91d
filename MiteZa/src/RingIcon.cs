/// <summary>
/// Draws a ring icon: an oval, then a background-colored disc, then a smaller foreground dot on
/// top, in that order.
/// </summary>
internal sealed class RingIcon : GlyphRenderer
{
  protected override void Initialize()
  {
    this.DrawFilledOval(this.ForegroundColor(), 0.0f, 0.15f, 1f, 0.7f);
    this.DrawDot(new SkiaSharp.SKPoint(0.5f, 0.5f), 0.55f, this.BackgroundColor(), false);
    this.DrawDot(new SkiaSharp.SKPoint(0.5f, 0.5f), 0.35f, this.ForegroundColor(), false);
  }
}
