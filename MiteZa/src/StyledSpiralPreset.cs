/// <summary>
/// Draws a fixed glyph in unit coordinates: vertical and horizontal strokes, two rectangles along
/// the top band, then a red centre line, which is drawn last so it lies over everything else.
/// </summary>
internal sealed class StyledSpiralPreset : GlyphRenderer {
    protected override void Initialize() {
        this.DrawLine(0.2f, 0.2f, 0.2f, 1.0f, UiTheme.GetOutlineColor(), 2.0f);
        this.DrawLine(0.8f, 0.2f, 0.8f, 1.0f, SkiaSharp.SKColors.Gray, 2.0f);
        this.DrawLine(0.0f, 0.95f, 0.33f, 0.95f, UiTheme.GetShadowColor(), 3.0f);
        this.DrawLine(0.6f, 0.95f, 0.95f, 0.95f, SkiaSharp.SKColors.Gray, 3.0f);

        this.DrawRectangle(0.0f, 0.0f, 1.0f, 0.4f, UiTheme.GetFillColor(), false, 1.0f);
        this.DrawRectangle(0.5f, 0.0f, 1.0f, 0.4f, SkiaSharp.SKColors.LightGray, false, 1.0f);

        this.DrawLine(0.5f, 0.0f, 0.5f, 1.0f, SkiaSharp.SKColors.Red, 2.0f);
        }
    }
