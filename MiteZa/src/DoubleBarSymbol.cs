/// <summary>
/// Draws three outline strokes meeting at (0.5, 0.4), a short stem above and two legs spreading
/// below, plus two fill-colored rectangles.
/// </summary>
internal sealed class DoubleBarSymbol : GlyphRenderer
{
  protected override void Initialize()
  {
    this.DrawLine(0.5f, 0.2f, 0.5f, 0.4f, UiTheme.GetOutlineColor(), 2f);
    this.DrawLine(0.25f, 0.8f, 0.5f, 0.4f, UiTheme.GetOutlineColor(), 2f);
    this.DrawLine(0.75f, 0.8f, 0.5f, 0.4f, UiTheme.GetOutlineColor(), 2f);
    this.DrawRectangle(0.0f, 0.0f, 1f, 0.2f, UiTheme.GetFillColor(), false, 1f);
    this.DrawRectangle(0.0f, 0.7f, 1f, 0.3f, UiTheme.GetFillColor(), false, 1f);
  }
}
