/*
 * Builds three small vector glyphs by making drawing calls from each Initialize override on the
 * GlyphRenderer base, with every coordinate between 0 and 1. GuideLineRenderer2 draws a
 * three-sided frame with triangles. CornerMarkRenderer draws four corner triangles crossed by two
 * thick diagonals. FillRenderer draws a single number badge. Colors come from ForegroundColor or
 * UiTheme.
 */
using SkiaSharp;

internal sealed class GuideLineRenderer2 : GlyphRenderer
{
    protected override void Initialize()
    {

        // The uprights at x 0.05 and 0.95 and the bar at y 0.45 share endpoints, so the frame is
        // closed along the bar only.
        DrawLine(0.05f, 0.45f, 0.05f, 0.95f, ForegroundColor(), 2.0f);
        DrawLine(0.95f, 0.45f, 0.95f, 0.95f, ForegroundColor(), 2.0f);
        DrawLine(0.05f, 0.45f, 0.95f, 0.45f, ForegroundColor(), 2.0f);
        DrawPolygon([
            new SKPoint(0.05f, 0.45f),
            new SKPoint(0.5f, 0.45f),
            new SKPoint(0.05f, 0.65f),
            ], ForegroundColor(), false, StringPool.GetString(313769862), 1f);
        DrawPolygon([
            new SKPoint(0.5f, 0.45f),
            new SKPoint(0.95f, 0.45f),
            new SKPoint(0.95f, 0.65f)
            ], ForegroundColor(), false, StringPool.GetString(313769862), 1f);
        // Its apex at y 0.4 stops short of the bar at 0.45, so this shadow-colored triangle stays
        // separate from the frame.
        DrawPolygon([
            new SKPoint(0.45f, 0.05f),
            new SKPoint(0.95f, 0.05f),
            new SKPoint(0.7f, 0.4f),
            ], UiTheme.GetShadowColor(), false, StringPool.GetString(313769862), 1f);
    }
}

internal sealed class CornerMarkRenderer : GlyphRenderer
{
    protected override void Initialize()
    {

        // Each corner triangle has legs of 0.45, which leaves a 0.1 gap along every edge between
        // neighboring triangles.
        DrawPolygon([
                    new SKPoint(0.55f, 0f),
                    new SKPoint(1f, 0f),
                    new SKPoint(1f, 0.45f),
                    ], UiTheme.GetFillColor(), false, StringPool.GetString(313769862), 1f);
        DrawPolygon([
                    new SKPoint(0f, 0.55f),
                    new SKPoint(0f, 1f),
                    new SKPoint(0.45f, 1f),
            ], UiTheme.GetFillColor(), false, StringPool.GetString(313769862), 1f);
        DrawPolygon([
                        new SKPoint(0f, 0f),
                        new SKPoint(0.45f, 0f),
                        new SKPoint(0f, 0.45f),
                ], UiTheme.GetFillColor(), false, StringPool.GetString(313769862), 1f);
        DrawPolygon([
                        new SKPoint(1f, 0.55f),
                        new SKPoint(1f, 1f),
                        new SKPoint(0.55f, 1f),
                ], UiTheme.GetFillColor(), false, StringPool.GetString(313769862), 1f);

        // Both diagonals pass through the center (0.5, 0.5) and form an X. They are drawn after
        // the triangles, so they lie over them.
        DrawThickLine(
            UiTheme.GetOutlineColor(),
            UiTheme.GetShadowColor(),
            new SKPoint(0.75f, 0.25f),
            new SKPoint(0.25f, 0.75f),
            0.3f,
            0.3f);
        DrawThickLine(
            UiTheme.GetOutlineColor(),
            UiTheme.GetShadowColor(),
            new SKPoint(0.25f, 0.25f),
            new SKPoint(0.75f, 0.75f),
            0.3f,
            0.3f);
    }
}

internal sealed class FillRenderer : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawNumberBadge(1, UiTheme.GetFillColor());
    }
}
