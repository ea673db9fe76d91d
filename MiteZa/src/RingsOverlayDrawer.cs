/// <summary>
/// Draws a glyph: a ring at the centre in the foreground colour, plus two lines from the centre in
/// that colour offset by 70.
/// </summary>
internal sealed class RingsOverlayDrawer : GlyphRenderer
{
    protected override void Initialize()
    {
        SkiaSharp.SKColor color = ForegroundColor();
        DrawRing(new SkiaSharp.SKPoint(0.5f, 0.5f), 0.8f, color, 1.5f);
        DrawLine(0.5f, 0.5f, 0.5f, 0.25f, SkiaHelpers.OffsetChannels(color, 70), 1.5f);
        DrawLine(0.5f, 0.5f, 0.7f, 0.65f, SkiaHelpers.OffsetChannels(color, 70), 1.5f);
    }
}
