/*
 * Draws a diamond glyph from the theme fill colour, that colour offset by 30, and the base colour.
 */
using System.Windows.Forms;

using System.Runtime.CompilerServices;    
internal sealed class ViewTarget : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawDiamondFaces(SkiaHelpers.OffsetChannels(UiTheme.GetFillColor(), 30), UiTheme.GetFillColor(), BaseColor());
    }
}
