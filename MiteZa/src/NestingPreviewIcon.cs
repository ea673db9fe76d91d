/*
 * Builds a fixed glyph from rectangles, lines and a dot, using colors from UiTheme and fixed
 * SkiaSharp colors.
 */
using SkiaSharp;

internal sealed class NestingPreviewIcon : GlyphRenderer
{
  protected override void Initialize()
  {
    this.ForegroundColor();
    // All positions and sizes below lie between 0 and 1; this outer rectangle starts at (0.2, 0.1)
    // and spans 0.6 by 0.6.
    this.DrawRectangle(0.2f, 0.1f, 0.6f, 0.6f, SKColors.LightGray, false, 1f);
    this.DrawLine(0.4f, 0.3f, 0.4f, 0.5f, UiTheme.GetFillColor(), 1f);
    this.DrawLine(0.6f, 0.3f, 0.6f, 0.5f, UiTheme.GetFillColor(), 1f);
    // These two diagonals cross between the vertical lines at x 0.4 and 0.6, forming an X between
    // them.
    this.DrawLine(0.4f, 0.3f, 0.6f, 0.45f, UiTheme.GetFillColor(), 1f);
    this.DrawLine(0.6f, 0.3f, 0.4f, 0.45f, UiTheme.GetFillColor(), 1f);
    this.DrawRectangle(0.25f, 0.65f, 0.5f, 0.1f, UiTheme.GetFillColor(), false, 1f);
    this.DrawLine(0.25f, 0.6f, 0.25f, 0.7f, SKColors.Gray, 1f);
    this.DrawLine(0.75f, 0.6f, 0.75f, 0.7f, SKColors.Gray, 1f);
    this.DrawRectangle(0.35f, 0.15f, 0.3f, 0.15f, SKColors.Gray, false, 1f);
    this.DrawRectangle(0.25f, 0.25f, 0.5f, 0.05f, SKColors.Gray, false, 1f);
    this.DrawRectangle(0.2f, 0.7f, 0.6f, 0.25f, SKColors.Gray, false, 1f);
    this.DrawRectangle(0.3f, 0.7f, 0.4f, 0.2f, SKColors.LightGray, false, 1f);
    // Both green lines and the final dot share the point (0.5, 0.9).
    this.DrawLine(0.5f, 0.9f, 0.66f, 0.7f, SKColors.LightGreen, 0.5f);
    this.DrawLine(0.5f, 0.9f, 0.6f, 0.7f, SKColors.LimeGreen, 0.5f);
    this.DrawDot(new SKPoint(0.5f, 0.9f), 0.1f, SKColors.Gray, false);
  }
}
