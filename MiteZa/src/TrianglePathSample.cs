/*
 * Draws a filled triangle with its right angle at (1, 0), a 4-wide line from (0.9, 0.1) to the
 * centre, and two dots with crosshairs at (0.3, 0.4) and (0.5, 0.7) in the accent and marker
 * colours.
 */
using MiteZa.fui.Configuration;
using SkiaSharp;

#pragma warning disable IDE1006

internal sealed class TrianglePathSample : GlyphRenderer
{
    protected override void Initialize()
    {
        SKPoint[] array = new SKPoint[3]
        {
            new SKPoint(0.6f, 0f),
            new SKPoint(1f, 0f),
            new SKPoint(1f, 0.4f)
        };
        DrawPolygon(array, ForegroundColor(), false, "MiteZa.Skia.Color.Gold", 1f);
        DrawLine(0.9f, 0.1f, 0.5f, 0.5f, ForegroundColor(), 4f);
        DrawDot(new SKPoint(0.3f, 0.4f), 0.6f, UiTheme.GetAccentColor(), false);
        DrawCrosshair(new SKPoint(0.3f, 0.4f), 0.6f, ForegroundColor());
        DrawDot(new SKPoint(0.5f, 0.7f), 0.6f, UiTheme.GetMarkerColor(), false);
        DrawCrosshair(new SKPoint(0.5f, 0.7f), 0.6f, ForegroundColor());
    }
}
