/// <summary>
/// Draws three lines of size 2 in the foreground color, each starting from the same coordinates
/// 0.5, 0.1 and ending at different points.
/// </summary>
internal sealed class CalibrationLinesLayer : GlyphRenderer
{
    protected override void Initialize()
    {
        var color = ForegroundColor();
        var lineSize = 2f;
        DrawLine(0.5f, 0.1f, 0.7f, 0.3f, color, lineSize);
        DrawLine(0.5f, 0.1f, 0.3f, 0.3f, color, lineSize);
        DrawLine(0.5f, 0.1f, 0.5f, 0.7f, color, lineSize);
    }
}
