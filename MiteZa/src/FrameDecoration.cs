/// <summary>
/// Draws a glyph in the foreground color: a wide rectangle that meets a narrower, taller one along
/// y = 0.3, with two vertical lines inside the second.
/// </summary>
internal sealed class FrameDecoration : GlyphRenderer
{
    protected override void Initialize()
    {
        var color = ForegroundColor();
        DrawRectangle(0.1f, 0.1f, 0.8f, 0.2f, color, true, 2f);
        DrawRectangle(0.2f, 0.3f, 0.6f, 0.65f, color, true, 2f);
        DrawLine(0.4f, 0.5f, 0.4f, 0.8f, color, 2f);
        DrawLine(0.6f, 0.5f, 0.6f, 0.8f, color, 2f);
    }
}
