/*
 * Base for legend parts that report a size and then draw into given bounds.
 */
using SkiaSharp;

internal abstract class Element
{
    public SKSize DesiredSize = SKSize.Empty;

    public abstract SKSize Measure(LegendBuilder builder);

    public abstract void Draw(LegendBuilder builder, SKCanvas canvas, SKRect bounds);
}
