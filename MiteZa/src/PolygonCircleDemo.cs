/*
 * Draws a demo icon. A theme-filled square is inset 0.1 from each edge, and six red dots sit over
 * it. The dots form three rows at heights 0.25, 0.5 and 0.75, and the middle row is shifted right
 * by 0.2.
 */
using System.Linq;
using SkiaSharp;

internal sealed class PolygonCircleDemo : GlyphRenderer
{
    protected override void Initialize()
    {
        SKColor color = SKColors.Red;
        SKPoint[] corners = new SKPoint[4]
        {
            new SKPoint(0.1f, 0.1f),
            new SKPoint(0.9f, 0.1f),
            new SKPoint(0.9f, 0.9f),
            new SKPoint(0.1f, 0.9f)
        };
        // corners.ToArray() hands DrawPolygon a copy of the corner array rather than the local
        // array itself.
        DrawPolygon(
            corners.ToArray(),
            UiTheme.GetFillColor(),
            false,
            StringPool.GetString(313769862),
            1f);
        DrawDot(new SKPoint(0.25f, 0.25f), 0.2f, color, false);
        DrawDot(new SKPoint(0.55f, 0.25f), 0.2f, color, false);
        DrawDot(new SKPoint(0.45f, 0.5f), 0.2f, color, false);
        DrawDot(new SKPoint(0.75f, 0.5f), 0.2f, color, false);
        DrawDot(new SKPoint(0.25f, 0.75f), 0.2f, color, false);
        DrawDot(new SKPoint(0.55f, 0.75f), 0.2f, color, false);
    }
}
