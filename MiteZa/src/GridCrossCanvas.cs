/*
 * Draws four horizontal lines at heights 0.2, 0.4, 0.6 and 0.8, three solid in the theme fill
 * color and the third dashed in gray. It then draws a red X spanning 0.05 to 0.45 on both axes.
 */
using SkiaSharp;

internal sealed class GridCrossCanvas : GlyphRenderer
{
    protected override void Initialize()
    {
        float width = 2f;
        DrawLine(0f, 0.2f, 0.9f, 0.2f, UiTheme.GetFillColor(), width);
        DrawLine(0f, 0.4f, 0.9f, 0.4f, UiTheme.GetFillColor(), width);
        DrawDashedLine(0f, 0.6f, 0.9f, 0.6f, SKColors.Gray, width);
        DrawLine(0f, 0.8f, 0.9f, 0.8f, UiTheme.GetFillColor(), width);
        DrawLine(0.05f, 0.05f, 0.45000002f, 0.45000002f, SKColors.Red, 2f);
        DrawLine(0.45000002f, 0.05f, 0.05f, 0.45000002f, SKColors.Red, 2f);
    }
}
