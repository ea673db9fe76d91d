/// <summary>
/// Draws two parallel vertical bars, 3 wide, in the foreground color.
/// </summary>
sealed class TwoBarSketch : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawLine(0.3f, 0.2f, 0.3f, 0.8f, ForegroundColor(), 3f);
        DrawLine(0.7f, 0.2f, 0.7f, 0.8f, ForegroundColor(), 3f);
    }
}
