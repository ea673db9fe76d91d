/// <summary>
/// Draws a rectangle in the marker color, then dashed foreground-color lines along the four edges
/// of the box from (0.1, 0.1) to (0.8, 0.7), then a checkmark at (0, 0).
/// </summary>
internal sealed class CalibrationLayout : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawRectangle(0.1f, 0.1f, 0.7f, 0.6f, UiTheme.GetMarkerColor(), false, 1f);
        DrawDashedLine(0.1f, 0.1f, 0.8f, 0.1f, ForegroundColor(), OutlineWidth);
        DrawDashedLine(0.1f, 0.1f, 0.1f, 0.7f, ForegroundColor(), OutlineWidth);
        DrawDashedLine(0.8f, 0.1f, 0.8f, 0.7f, ForegroundColor(), OutlineWidth);
        DrawDashedLine(0.1f, 0.7f, 0.8f, 0.7f, ForegroundColor(), OutlineWidth);
        DrawCheckmark(0f, 0f);
    }
}
