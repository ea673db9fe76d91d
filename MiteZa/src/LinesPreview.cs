/*
 * Draws a fixed preview icon in unit coordinates. It has a theme-filled rectangle on the right, a
 * bent dashed outline path below it, a marker line near the bottom and a red cross in the top-left
 * quarter.
 */
using SkiaSharp;

internal sealed class LinesPreview : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawRectangle(0.5f, 0f, 0.5f, 0.4f, UiTheme.GetFillColor(), false, 1f);
        DrawDashedLine(0.5f, 0.4f, 0.35f, 0.5f, UiTheme.GetOutlineColor(), 3f);
        DrawDashedLine(0.35f, 0.5f, 0.35f, 1f, UiTheme.GetOutlineColor(), 3f);
        DrawLine(0f, 0.95f, 0.7f, 0.95f, UiTheme.GetMarkerColor(), 3f);
        DrawLine(0.05f, 0.05f, 0.45000002f, 0.45000002f, SKColors.Red, 2f);
        DrawLine(0.45000002f, 0.05f, 0.05f, 0.45000002f, SKColors.Red, 2f);
    }
}
