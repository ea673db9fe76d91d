/*
 * Initializes the glyph as six spokes around its centre point (0.5, 0.5), drawn in the configured
 * node line colour.
 */
using SkiaSharp;

internal sealed class HexagonNodeOverlay : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawSpokes(new SKPoint(0.5f, 0.5f), 0.9f, 6, PrintSession.GetAppSettings().NodeLineColor, 3f);
    }
}
