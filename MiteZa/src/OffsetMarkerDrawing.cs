/// <summary>
/// Glyph made of a single checkmark drawn at offset (-0.2, -0.2).
/// </summary>
internal sealed class OffsetMarkerDrawing : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawCheckmark(-0.2f, -0.2f);
    }
}
