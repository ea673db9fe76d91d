/*
 * Draws a ring centred in unit space, crossed by two vertical strokes, 0.8 to 0.4 and 0.2 to 0.3,
 * with a gap between them.
 */
using SkiaSharp;

internal sealed class MarkerDemo : GlyphRenderer {
    protected override void Initialize() {
        this.DrawRing(new SKPoint(0.5f, 0.5f), 0.8f, this.ForegroundColor(), 2.0f);
        this.DrawLine(0.5f, 0.8f, 0.5f, 0.4f, this.ForegroundColor(), 2.0f);
        this.DrawLine(0.5f, 0.2f, 0.5f, 0.3f, this.ForegroundColor(), 2.0f);
    }
}
