/*
 * Draws a gauge symbol in fractional coordinates: a filled and outlined arc, four spokes meeting
 * at the centre, and a red cross near the top right.
 */
using SkiaSharp;
using MiteZa;

internal sealed class GaugeFaceDrawing : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawArc(UiTheme.GetFillColor(), 0.05f, 0.05f, 0.90f, 0.90f, 0f, 270f, false, 1f);
        DrawArcStroke(ForegroundColor(), 0.05f, 0.05f, 0.90f, 0.90f, 0f, 270f, 0.50f);
        DrawLine(0.5f, 0.1f, 0.5f, 0.9f, ForegroundColor(), OutlineWidth);
        DrawLine(0.1f, 0.5f, 0.9f, 0.5f, ForegroundColor(), OutlineWidth);
        DrawLine(0.2f, 0.2f, 0.5f, 0.5f, ForegroundColor(), OutlineWidth);
        DrawLine(0.2f, 0.8f, 0.5f, 0.5f, ForegroundColor(), OutlineWidth);
        // These two red lines cross at (0.7, 0.2), halfway along each.
        DrawLine(0.9f, 0.0f, 0.5f, 0.4f, SKColors.Red, 2f);
        DrawLine(0.5f, 0.0f, 0.9f, 0.4f, SKColors.Red, 2f);
    }

}
