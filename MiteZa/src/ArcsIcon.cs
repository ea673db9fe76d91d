/*
 * Draws three thick strokes in the theme's outline and shadow colors, each starting at a different
 * point and all ending at the shared point (0.6, 0.4).
 */
using SkiaSharp;

internal sealed class ArcsIcon : GlyphRenderer {
    protected override void Initialize() {
        DrawThickLine(UiTheme.GetOutlineColor(), UiTheme.GetShadowColor(), new SKPoint(0.15f, 0.6f), new SKPoint(0.6f, 0.4f), 0.2f, 0.2f);
        DrawThickLine(UiTheme.GetOutlineColor(), UiTheme.GetShadowColor(), new SKPoint(0.4f, 0.85f), new SKPoint(0.6f, 0.4f), 0.2f, 0.2f);
        DrawThickLine(UiTheme.GetOutlineColor(), UiTheme.GetShadowColor(), new SKPoint(0.85f, 0.15f), new SKPoint(0.6f, 0.4f), 0.2f, 0.2f);
    }
}
