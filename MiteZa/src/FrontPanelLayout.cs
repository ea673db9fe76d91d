/*
 * Draws a centered crosshair at 0.9 size in the foreground color.
 */
using SkiaSharp;

internal sealed class FrontPanelLayout : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawCrosshair(new SKPoint(0.5f, 0.5f), 0.9f, ForegroundColor());
    }
}
