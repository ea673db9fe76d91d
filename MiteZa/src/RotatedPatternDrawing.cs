/*
 * Draws diamond faces in base color, theme fill, and fill offset by 30.
 */
using SkiaSharp;

sealed class RotatedPatternDrawing : GlyphRenderer
{
    protected override void Initialize()
    {
        this.DrawDiamondFaces(BaseColor(), UiTheme.GetFillColor(), SkiaHelpers.OffsetChannels(UiTheme.GetFillColor(), 30));
    }
}
