/*
 * Draws a red rounded rectangle with a background-colored triangle pointing right on top of it.
 */
using SkiaSharp;

internal sealed class RedFrameIcon : GlyphRenderer {
    protected override void Initialize() {
        DrawRoundedRect(0.1f, 0.2f, 0.8f, 0.6f, 0.1f, SKColors.Red);
        DrawPolygon(new SKPoint[] { new SKPoint(0.4f, 0.3f), new SKPoint(0.6f, 0.5f), new SKPoint(0.4f, 0.7f) }, BackgroundColor(), false, StringPool.GetString(313769862), 1f);
    }
}
