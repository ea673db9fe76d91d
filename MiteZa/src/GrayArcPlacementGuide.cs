/*
 * Draws a gray 180-degree arc and a flat foreground-colored oval across its middle.
 */
using SkiaSharp;

internal sealed class GrayArcPlacementGuide : GlyphRenderer {
    protected override void Initialize() {
        DrawArc(SkiaSharp.SKColors.Gray, 0.1f, 0.1f, 0.8f, 0.8f, 0f, 180f, false, 1f);
        DrawFilledOval(ForegroundColor(), 0.1f, 0.35f, 0.8f, 0.3f);
    }
}
