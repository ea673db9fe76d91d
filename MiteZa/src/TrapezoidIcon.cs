/*
 * Draws one eight-point shape in unit coordinates twice: first filled with the outline color, then
 * stroked with the shadow color at width 2, so the stroke sits on top of the fill. The constructor
 * passes the size and a name to the base class and turns on highlighting.
 */
using SkiaSharp;

internal sealed class TrapezoidIcon : GlyphRenderer
{
    public TrapezoidIcon(int size) : base(size, StringPool.GetString(313721803))
    {
        IsHighlighted = true;
    }

    protected override void Initialize()
    {
        // A wide top edge at y 0.3 narrows to two feet at y 0.65, and a notch between x 0.4 and
        // 0.6 rises to y 0.4.
        SKPoint[] fill = new SKPoint[]
        {
            new SKPoint(0.05f, 0.3f),
            new SKPoint(0.95f, 0.3f),
            new SKPoint(0.8f, 0.65f),
            new SKPoint(0.6f, 0.65f),
            new SKPoint(0.55f, 0.4f),
            new SKPoint(0.45f, 0.4f),
            new SKPoint(0.4f, 0.65f),
            new SKPoint(0.2f, 0.65f)
        };
        DrawPolygon(fill, UiTheme.GetOutlineColor(), false, StringPool.GetString(313769862), 1f);
        // These are the same points as the fill so that the outline matches it exactly; a change
        // to the shape has to be made in both arrays.
        SKPoint[] outline = new SKPoint[]
        {
            new SKPoint(0.05f, 0.3f),
            new SKPoint(0.95f, 0.3f),
            new SKPoint(0.8f, 0.65f),
            new SKPoint(0.6f, 0.65f),
            new SKPoint(0.55f, 0.4f),
            new SKPoint(0.45f, 0.4f),
            new SKPoint(0.4f, 0.65f),
            new SKPoint(0.2f, 0.65f)
        };
        DrawOutlinePolygon(outline, UiTheme.GetShadowColor(), 2f);
    }
}
