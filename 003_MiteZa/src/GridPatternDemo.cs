using SkiaSharp;

/// <summary>
/// Draws a 3×3 grid of squares in unit space. Each step is 0.33, so after three steps 0.99 is still
/// below 1, and the 0.27 size leaves 0.06 gaps.
/// </summary>
internal sealed class GridPatternDemo : GlyphRenderer {
    protected override void Initialize() {
        for (var yy = 0f; yy < 1; yy += 0.33f)
        {
            for (var xx = 0f; xx < 1f; xx += 0.33f)
            {
                this.DrawRectangle(yy, xx, 0.27f, 0.27f, UiTheme.GetShadowColor(), false, 1f);
            }
        }
    }
}
