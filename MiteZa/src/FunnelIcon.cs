/*
 * Draws two filled quadrilaterals, one in the secondary shade and one gray, then a vertical
 * foreground stroke at x 0.8 capped by a triangle.
 */
using SkiaSharp;

internal sealed class FunnelIcon : GlyphRenderer
{
    protected override void Initialize()
    {
        //Polygons
        var a = new SKPoint[]
        {
            new SKPoint(0f, 0f),
            new SKPoint(0.9f, 0f),
            new SKPoint(0.8f, 0.3f),
            new SKPoint(0f, 0.1f)
        };

        var c = new SKPoint[]
        {
            new SKPoint(0f, 0.3f),
            new SKPoint(0.8f, 0.5f),
            new SKPoint(0.8f, 1f),
            new SKPoint(0f, 0.8f)
        };

        // filled
        DrawPolygon(a, UiTheme.GetSecondaryShadeColor(), false, StringPool.GetString(313769862), 1f);
        DrawPolygon(c, SKColors.Gray, false, StringPool.GetString(313769862), 1f);

        // lines
        float Mx = 0.8f;
        float My = 0.7f;
        float w = 0.3f;
        DrawLine(Mx, 0.1f, Mx, My, ForegroundColor(), 3f);
        // Triangle of width w centered on the stroke at My: its base spans x 0.65 to 0.95 at y
        // 0.7, and its tip is at y 1.0.
        var M = new SKPoint[]
        {
            new SKPoint(Mx - w * 0.5f, My),
            new SKPoint(Mx + w * 0.5f, My),
            new SKPoint(Mx, My + w)
        };
        DrawPolygon(M, ForegroundColor(), false, StringPool.GetString(313769862), 1f);
    }
}
