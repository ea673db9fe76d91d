/*
 * Draws and measures a legend entry made of an optional bitmap icon followed by word-wrapped text,
 * with spacing and widths taken from the LegendBuilder. Measure caches its size in DesiredSize,
 * while Draw puts the icon at the rectangle's top-left and wraps the text in the space to its
 * right.
 */
using System;
using SkiaSharp;

internal sealed class BitmapTextItem : Element
{
  private string text;
  private SKBitmap icon;

  public void SetText(string value) => this.text = value;

  public string GetText() => this.text;

  public BitmapTextItem(string text, SKBitmap image = null)
  {
    this.SetText(text);
    this.SetIcon(image);
  }

  public override void Draw(
    LegendBuilder layout,
    SKCanvas canvas,
    SKRect rect)
  {
    layout.GetShowBorder();
    if (this.GetIcon() != null)
    {
      canvas.DrawBitmap(this.GetIcon(), new SKPoint(rect.Left, rect.Top), null);
      // SKRect is a struct, so moving Left only narrows this local copy for the text that follows.
      rect.Left += this.GetIcon().Width + layout.GetSpacing();
    }
    SKFont font = UiTheme.GetFont(this.GetText());
    using (SKPaint skPaint = new SKPaint())
    {
      skPaint.TextAlign = SKTextAlign.Left;
      skPaint.IsAntialias = true;
      SkiaHelpers.DrawWrappedText(canvas, font, this.GetText(), rect, layout.GetAlternateTextColor(), SKTextAlign.Left);
    }
  }

  public override SKSize Measure(LegendBuilder layout)
  {
    // Any non-empty DesiredSize is returned as is, so later changes to the text or icon are not
    // remeasured here.
    if (this.DesiredSize != SKSize.Empty)
      return this.DesiredSize;
    float iconWidth = 0.0f;
    if (this.GetIcon() != null)
      iconWidth = layout.GetSpacing() + this.GetIcon().Width;
    layout.GetShowBorder();
    using (SKPaint skPaint = new SKPaint(UiTheme.GetFont(this.GetText())))
      this.DesiredSize = SkiaHelpers.MeasureWrappedText(UiTheme.GetFont(this.GetText()), this.GetText(), layout.GetInnerWidth() - iconWidth);
    if (this.GetIcon() != null)
    {
      // With a 16x16 icon, spacing 4 and inner width 200, the text wraps within 180; a 150x12 text
      // block becomes 170x16.
      this.DesiredSize.Width += iconWidth;
      this.DesiredSize.Height = Math.Max(this.GetIcon().Height, this.DesiredSize.Height);
    }
    return this.DesiredSize;
  }

  public SKBitmap GetIcon() => this.icon;

  public void SetIcon(SKBitmap image) => this.icon = image;
}
