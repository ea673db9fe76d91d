/*
 * Draws a small square in the lower-left gap of a larger L-shaped hexagon. The square uses the
 * shadow colour and is drawn first; the L uses that colour shifted by 40 per channel.
 */
using Axtra3D.Bridge.SDK;
using SkiaSharp;

internal sealed class LShapeSketch : GlyphRenderer {
    protected override void Initialize() {
        SKPoint[] points = new SKPoint[] { new SKPoint(0f,0.6f), new SKPoint(0.4f,0.6f), new SKPoint(0.4f,1f), new SKPoint(0f,1f) };
        DrawPolygon(points, UiTheme.GetShadowColor(), false, StringPool.GetString(313769862), 1f);
        DrawPolygon(new SKPoint[] { new SKPoint(0f,0f), new SKPoint(1f,0f), new SKPoint(1f,1f), new SKPoint(0.5f,1f), new SKPoint(0.5f,0.5f), new SKPoint(0f,0.5f) },
            SkiaHelpers.OffsetChannels(UiTheme.GetShadowColor(), 40), false, StringPool.GetString(313769862), 1f);
    }
}
