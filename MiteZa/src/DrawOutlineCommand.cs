/*
 * Draws a glyph from six straight strokes in the foreground colour, width 2, in fractional
 * coordinates: an open tray along y 0.9, and a shaft from y 0.6 to an arrowhead at y 0.1.
 */
using SkiaSharp;

internal sealed class DrawOutlineCommand
  : GlyphRenderer
{
  protected override void Initialize()
  {
    float _strokeWidth = 2f;
    SKColor _color = ForegroundColor();
    DrawLine(0.1f, 0.6f, 0.1f, 0.9f, _color, _strokeWidth);
    DrawLine(0.9f, 0.9f, 0.1f, 0.9f, _color, _strokeWidth);
    DrawLine(0.9f, 0.9f, 0.9f, 0.6f, _color, _strokeWidth);
    DrawLine(0.5f, 0.1f, 0.7f, 0.3f, _color, _strokeWidth);
    DrawLine(0.5f, 0.1f, 0.3f, 0.3f, _color, _strokeWidth);
    DrawLine(0.5f, 0.1f, 0.5f, 0.6f, _color, _strokeWidth);
  }
}
