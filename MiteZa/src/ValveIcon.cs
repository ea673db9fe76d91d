/*
 * Draws a filled rectangle over the top half, a vertical stem and a base line, then four dark red
 * strokes that step upward and to the right. Each later line is drawn over the earlier ones.
 */
using SkiaSharp;

internal sealed class ValveIcon : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawPolygon(new SKPoint[] { new SKPoint(0f, 0f), new SKPoint(0f, 0.5f), new SKPoint(1f, 0.5f), new SKPoint(1f, 0f) }, UiTheme.GetFillColor(), false, StringPool.GetString(313769862), 1f);
        DrawLine(0.35f, 0.5f, 0.35f, 1f, UiTheme.GetOutlineColor(), 3f);
        DrawLine(0f, 0.95f, 0.7f, 0.95f, UiTheme.GetShadowColor(), 3f);
        DrawLine(0.2f, 0.7f, 0.5f, 0.7f, SKColors.DarkRed, 2f);
        // This stroke lies along the rectangle's lower edge at y 0.5, on top of the fill.
        DrawLine(0.3f, 0.5f, 0.6f, 0.5f, SKColors.DarkRed, 2f);
        DrawLine(0.4f, 0.3f, 0.7f, 0.3f, SKColors.DarkRed, 2f);
        DrawLine(0.5f, 0.1f, 0.8f, 0.1f, SKColors.DarkRed, 2f);
    }
}
