using SkiaSharp;

/// <summary>
/// Draws a 3×3 grid of squares in unit space. Each step is 0.33 and the loops stop before a fourth
/// square at 0.99, and the 0.27 size leaves 0.06 gaps.
/// </summary>
internal sealed class GridPatternDemo : GlyphRenderer {
    protected override void Initialize() {
        for (var yy = 0f; yy < 0.9f; yy += 0.33f)
        {
            for (var xx = 0f; xx < 0.9f; xx += 0.33f)
            {
                this.DrawRectangle(yy, xx, 0.27f, 0.27f, UiTheme.GetShadowColor(), false, 1f);
            }
        }
    }
}
