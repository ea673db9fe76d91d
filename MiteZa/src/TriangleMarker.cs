/*
 * Renders a triangle glyph whose vertices are fractions of its size: two at 0.35, and a centered
 * one at 0.7.
 */
using SkiaSharp;
using System.Text;

internal sealed class TriangleMarker : GlyphRenderer
{
    public TriangleMarker(int size) : base(size, null)
    {
    }

    protected override void Initialize()
    {
        DrawPolygon(new SKPoint[]{ new SKPoint(0.25f, 0.35f), new SKPoint(0.75f, 0.35f), new SKPoint(0.5f, 0.7f) }, ForegroundColor(), false, StringPool.GetString(313722708), 1f);
    }
}
