/*
 * Builds an icon in drawing order, so later shapes cover earlier ones. It draws a gray square,
 * then two polygons in the theme fill color, then a background-colored rectangle, and finally text
 * on top.
 */
using SkiaSharp;

internal sealed class PolygonIconDrawing : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawRectangle(0.2f, 0.2f, 0.6f, 0.6f, SKColors.Gray, true, 1f);

        SKPoint[] points = new SKPoint[] {
            new SKPoint(0.9f,0f),new SKPoint(1f,0.1f),
            new SKPoint(0.5f,0.6f),new SKPoint(0.4f,0.5f)
        }; 
        
        DrawPolygon(points,UiTheme.GetFillColor(),false,StringPool.GetString(313769862),1f);
        
        SKPoint[] points1 = new SKPoint[] {
            new SKPoint(0.5f,0f),new SKPoint(1f,0f),
            new SKPoint(1f,0.5f)}; 
        
        DrawPolygon(points1,UiTheme.GetFillColor(),false,StringPool.GetString(313769862),1f);

        // This rectangle must be drawn before the text, or it would hide it.
        DrawRectangle(-0.1f,0.4f,1.2f,0.6f,
            BackgroundColor(), false, 1f);
        DrawTextAt(ForegroundColor(),StringPool.GetString(313755577),
                0f,0.4f,1f,false);
    }
}
