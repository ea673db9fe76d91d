/*
 * Draws a filled circle in the unit square with a full 360-degree outline, a vertical and a
 * horizontal line through the centre, and two shorter spokes from (0.2, 0.2) and (0.2, 0.8) to the
 * centre.
 */
using MiteZa.fui.Configuration;
using SkiaSharp;

#pragma warning disable IDE1006

internal sealed class CircleGridSample : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawDot(new SKPoint(0.5f, 0.5f), 0.9f, UiTheme.GetFillColor(), false);
        DrawArcStroke(ForegroundColor(), 0.05f, 0.05f, 0.9f, 0.9f, 0f, 360f, OutlineWidth);
        DrawLine(0.5f, 0.1f, 0.5f, 0.9f, ForegroundColor(), OutlineWidth);
        DrawLine(0.1f, 0.5f, 0.9f, 0.5f, ForegroundColor(), OutlineWidth);
        DrawLine(0.2f, 0.2f, 0.5f, 0.5f, ForegroundColor(), OutlineWidth);
        DrawLine(0.2f, 0.8f, 0.5f, 0.5f, ForegroundColor(), OutlineWidth);
    }
}
