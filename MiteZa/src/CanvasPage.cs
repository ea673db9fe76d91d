/*
 * Draws an icon in unit coordinates: a filled dot, an open arc outline, and a red plus centred at
 * (0.75, 0.25), laid over wider background-coloured strokes so it has a border.
 */
using SkiaSharp;

internal sealed class CanvasPage : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawDot(new SKPoint(0.5f, 0.5f), 0.9f, UiTheme.GetFillColor(), false);
        DrawArcStroke(ForegroundColor(), 0.05f, 0.05f, 0.9f, 0.9f, 110f, 320f, OutlineWidth);
        DrawLine(0.75f, 0f, 0.75f, 0.5f, BackgroundColor(), 5f);
        DrawLine(0.5f, 0.25f, 1f, 0.25f, BackgroundColor(), 5f);
        DrawLine(0.75f, 0f, 0.75f, 0.5f, SKColors.Red, 3f);
        DrawLine(0.5f, 0.25f, 1f, 0.25f, SKColors.Red, 3f);
    }
}
