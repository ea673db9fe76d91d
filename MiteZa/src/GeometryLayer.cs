/*
 * When initialized, draws a theme-outlined rectangle and a theme-filled dot at fixed coordinates.
 */
using SkiaSharp;

sealed class GeometryLayer : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawRectangle( 0.1f, 0.6f, 0.8f, 0.6f, UiTheme.GetOutlineColor(), false, 1.0f );
        DrawDot( new SKPoint( 0.5f, 0.4f ), 0.8f, UiTheme.GetFillColor(), false );
    }
}
