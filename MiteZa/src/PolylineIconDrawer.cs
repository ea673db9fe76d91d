/*
 * Draws one filled or outlined polygon whose shape depends on the platform flag, passing the same
 * pooled string and width 1 in both cases.
 */
using SkiaSharp;

internal sealed class PolylineIconDrawer : GlyphRenderer
{
    protected override void Initialize()
    {
        // Cross-platform builds get a six-point green polygon with the flag false; others get a
        // four-point lawn-green polygon with the flag true.
        if (AppBootstrap.IsCrossPlatform)
            DrawPolygon(new SKPoint[]
            {
                new(0.1f, 0.45f),

                new(0.2f, 0.35f),

                new(0.35f, 0.7f),

                new(0.8f, 0.1f),

                new(0.9f, 0.2f),

                new SKPoint(0.35f, 0.9f)
            }, SKColors.Green, false, StringPool.GetString(313722708), 1f);

        else
            DrawPolygon(new SKPoint[]
            {
                new(0.1f, 0.4f),

                new(0.4f, 0.6f),

                new(0.9f, 0.1f),

                new SKPoint(0.3f, 1f)
            }, SKColors.LawnGreen, true, StringPool.GetString(313722708), 1f);
    }
}
