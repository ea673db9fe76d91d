/*
 * Draws a sample glyph: a trapezoid filled with theme fill offset by 30, an oval filled with the
 * fill offset by -60 and outlined in red, and a green cross.
 */
using SkiaSharp;

sealed class ShapeSampleDrawing : GlyphRenderer
{
    protected override void Initialize()
    {
        {
            DrawPolygon
            (
                new SKPoint[]
                {
                    new SKPoint(0.2f, 0.65f), new SKPoint(0.8f, 0.65f),
                    new SKPoint(1.0f, 1.0f), new SKPoint(0.0f, 1.0f)
                },
                SkiaHelpers.OffsetChannels(UiTheme.GetFillColor(), 30), true,
                StringPool.GetString(313722708), 1f
            );
        }

        this.DrawFilledOval(SkiaHelpers.OffsetChannels(UiTheme.GetFillColor(), -60), 0.2f, 0.45f, 0.6f, 0.2f);

        // The outline uses the same bounds as the filled oval, so it traces that oval's edge.
        this.DrawOvalOutline(SKColors.Red, 0.2f, 0.45f, 0.6f, 0.2f, 2f);

        // The two lines cross at (0.75, 0.25).
        this.DrawLine(0.75f, 0f, 0.75f, 0.5f, SKColors.ForestGreen, 3f);
        this.DrawLine(0.5f, 0.25f, 1f, 0.25f, SKColors.ForestGreen, 3f);
    }
}
