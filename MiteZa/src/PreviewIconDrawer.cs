/// <summary>
/// Draws a unit-square icon: two dots along the top, two outward-pointing triangles low on each
/// side, and a horizontal line joining them.
/// </summary>
internal sealed class PreviewIconDrawer : GlyphRenderer   //PreviewImage
{
    protected override void Initialize()
    {
        this.DrawDot(new SkiaSharp.SKPoint(0.25f, 0.25f), 0.8f, SkiaSharp.SKColors.Gray, false);
        this.DrawDot(new SkiaSharp.SKPoint(0.75f, 0.25f), 0.8f, SkiaSharp.SKColors.DarkGray, false);
        SkiaSharp.SKColor col = SkiaSharp.SKColors.DarkGray;
        // Both triangles share the same color, style string and scale; their tips at x 0.05 and
        // 0.95 point outward.
        this.DrawPolygon(new SkiaSharp.SKPoint[] { new SkiaSharp.SKPoint(0.25f, 0.65f), new SkiaSharp.SKPoint(0.25f, 0.95f), new SkiaSharp.SKPoint(0.05f, 0.8f) }, col, false, "l=5,r2=5", 1.0f);
        this.DrawPolygon(new SkiaSharp.SKPoint[] { new SkiaSharp.SKPoint(0.75f, 0.65f), new SkiaSharp.SKPoint(0.75f, 0.95f), new SkiaSharp.SKPoint(0.95f, 0.8f) }, col, false, "l=5,r2=5", 1.0f);
        this.DrawLine(0.2f, 0.8f, 0.8f, 0.8f, col, 2);
    }

}
