/*
 * Legend element that draws its string as wrapped, left-aligned text in the builder's alternate
 * text color, and caches its measured size.
 */
using SkiaSharp;

internal sealed class TextLabel3 : Element
{
    private string text;

    public TextLabel3(string text)
    {
        SetText(text);
    }

    public string GetText()
    {
        return text;
    }

    public void SetText(string value)
    {
        text = value;
    }

    public override void Draw(LegendBuilder builder, SKCanvas canvas, SKRect bounds)
    {
        // The font is looked up from the text itself.
        SKFont font = UiTheme.GetFont(GetText());
        using (SKPaint paint = new SKPaint(font))
        {
            paint.TextAlign = SKTextAlign.Left;
            paint.IsAntialias = true;
            SkiaHelpers.DrawWrappedText(canvas, font, GetText(), bounds, builder.GetAlternateTextColor(), SKTextAlign.Left);
        }
    }

    public override SKSize Measure(LegendBuilder builder)
    {
        // A non-empty DesiredSize is returned as it is; otherwise the wrapped text is measured
        // against the builder's inner width and stored.
        if (DesiredSize != SKSize.Empty)
        {
            return DesiredSize;
        }

        DesiredSize = SkiaHelpers.MeasureWrappedText(UiTheme.GetFont(GetText()), GetText(), builder.GetInnerWidth());
        return DesiredSize;
    }
}
