/*
 * Glyph built from values between 0 and 1: three short horizontal lines on the left, a dot with a
 * crosshair centred at (0.8, 0.5), and two nested triangles pointing right.
 */
using SkiaSharp;

internal sealed class LinesAndTriangleDrawing : GlyphRenderer
{
    protected override void Initialize()
    {
        float penWidth = 2f;

        DrawLine(0.0f, 0.3f, 0.3f, 0.3f, UiTheme.GetFillColor(), penWidth);
        DrawLine(0.0f, 0.5f, 0.3f, 0.5f, UiTheme.GetFillColor(), penWidth);
        DrawLine(0.0f, 0.7f, 0.3f, 0.7f, UiTheme.GetFillColor(), penWidth);

        DrawDot(new SKPoint(0.8f, 0.5f), 0.6f, UiTheme.GetFillColor(), false);
        DrawCrosshair( new SKPoint(0.8f, 0.5f), 0.6f, ForegroundColor());

        SKPoint[] trianglePoints =
        [
            new SKPoint(0.25f, 0.25f), new SKPoint(0.25f, 0.75f), new SKPoint(0.75f, 0.5f)
        ];
        SKPoint[] innerTrianglePoints =
        [
            new SKPoint(0.35f, 0.35f), new SKPoint(0.35f, 0.66f), new SKPoint(0.65f, 0.5f)
        ];

        // The outer triangle uses the background colour and is drawn first, so the inner
        // foreground triangle drawn next sits on top of it.
        DrawPolygon(trianglePoints, BackgroundColor(), false, StringPool.GetString(313769862), 1f);
        DrawPolygon(innerTrianglePoints, ForegroundColor(), false, StringPool.GetString(313769862), 1f);
    }
}
