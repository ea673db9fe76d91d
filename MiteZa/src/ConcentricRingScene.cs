/// <summary>
/// On initialization, draws five lines in the theme fill colour with width argument 2; the second
/// and fourth coordinates start at 1 and drop by 0.18 per line.
/// </summary>
sealed class ConcentricRingScene : GlyphRenderer
{
    protected override void Initialize()
    {
        for (int i = 0; i < 5; i++)
        {
            DrawLine(0.15f, 1f - i * 0.18f, 1f, 1f - i * 0.18f, UiTheme.GetFillColor(), 2f);
        }
    }
}
