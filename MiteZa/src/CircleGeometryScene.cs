/// <summary>
/// Initializes the glyph by drawing a full 0-to-360 degree arc stroke and a rectangle, both in the
/// foreground color.
/// </summary>
internal sealed class CircleGeometryScene : GlyphRenderer
{
    protected override void Initialize()
    {
        ForegroundColor();
        DrawArcStroke(ForegroundColor(), 0.3f, 0.1f, 0.4f, 0.8f, 0f, 360f, 2f);
        DrawRectangle(0.1f, 0.5f, 0.8f, 0.5f, ForegroundColor(), false, 1f);
    }
}
