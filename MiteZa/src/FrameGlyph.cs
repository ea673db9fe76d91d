/*
 * Draws a small icon when initialized: a rectangle in the theme fill color across the top, gray
 * lines of width 3 down the left and right and along both ends of the base, then a thicker
 * shadow-colored stroke between the base segments.
 */
using SkiaSharp;

internal sealed class FrameGlyph : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawRectangle(0.25f, 0f, 0.5f, 0.3f, 
            UiTheme.GetFillColor(), false, 1f);
        
        
        DrawLine(0.3f, 0.3f, 0.15f, 0.5f, SKColors.Gray, 3f);
        DrawLine(0.1f, 0.5f,0.1f,1f, SKColors.Gray, 3f);
        
        DrawLine(0.7f, 0.3f, 0.9f, 0.5f, SKColors.Gray, 3f);
        DrawLine(0.9f,0.5f,0.9f,1f, SKColors.Gray, 3f);
        
        DrawLine(0,0.95f, 0.2f,0.95f, SKColors.Gray, 3f);
        DrawLine(0.8f,0.95f, 1f,0.95f, SKColors.Gray, 3f);
        
        DrawLine(0.3f, 0.95f, 0.7f, 0.95f, UiTheme.GetShadowColor(), 5f);
    }
}
