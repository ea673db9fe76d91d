/// <summary>
/// Draws a light gray dot of size 0.8 at the center, then a gray arc from 0 to 180.
/// </summary>
internal sealed class ShapeDemo2 : GlyphRenderer
{
    protected override void Initialize()
    {// scale 0.8
        DrawDot(new SkiaSharp.SKPoint(0.5f, 0.5f), 0.8f, SkiaSharp.SKColors.LightGray, false);
        DrawArc(SkiaSharp.SKColors.Gray, 0.1f, 0.1f, 0.8f, 0.8f, 0, 180, false, 1f);
    }
}
