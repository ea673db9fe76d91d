using SkiaSharp;

/// <summary>
/// Icon showing a triangle together with a ring and a cross.
/// </summary>
internal sealed class SampleShapesDrawing : GlyphRenderer
{
    protected override void Initialize()
    {
        // Triangle corners are in unit coordinates, the icon's size running from 0 to 1.
        SKPoint[] triangle = new SKPoint[] { new SKPoint(0.1f, 0.1f), new SKPoint(0.8f, 0.1f), new SKPoint(0.1f, 0.7f) };
        DrawPolygon(triangle, UiTheme.GetFillColor(), true, StringPool.GetString(313722127), 1f);
        // The ring and the two gray lines cross at the point (0.6, 0.6), forming a cross within
        // the ring.
        DrawRing(new SKPoint(0.6f, 0.6f), 0.7f, SKColors.Gray, 1f);
        DrawLine(0.45f, 0.6f, 0.75f, 0.6f, SKColors.Gray, 1f);
        DrawLine(0.6f, 0.45f, 0.6f, 0.75f, SKColors.Gray, 1f);
    }
}
