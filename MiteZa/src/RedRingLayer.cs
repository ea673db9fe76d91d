/*
 * On initialization, draws a red 360° arc stroke, a dot in the theme fill color, then a
 * foreground-colored 360° arc stroke.
 */
using Global;
using SkiaSharp;

internal sealed class RedRingLayer : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawArcStroke(SKColors.Red, 0.05f, -0.1f, 0.9f, 0.9f, 0f, 360f, 1f);
        DrawDot(new SKPoint(0.5f, 0.1f), 0.9f, UiTheme.GetFillColor(), false);
        DrawArcStroke(ForegroundColor(), 0.05f, -0.35f, 0.9f, 0.9f, 0f, 360f, 0.5f);
    }
}
