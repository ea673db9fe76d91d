/*
 * Paints a logo icon in fractional coordinates: three accent-coloured strokes, an accent dot with
 * a smaller transparent dot at its centre, then a pooled text string and a ring in the foreground
 * colour.
 */
using System.Text;
using SkiaSharp;

internal sealed class LogoIconPainter : GlyphRenderer
{
    protected override void Initialize()
    {
        SKColor accent = UiTheme.GetAccentColor();
        DrawLine(0.4f,0.4f,0.9f, 0.9f, accent, 3);
        DrawLine(0.6f,0.6f,0.4f, 0.8f, accent, 3);
        DrawLine(0.8f,0.8f, 0.65f, 0.95f, accent, 3);
        DrawDot(new SKPoint(0.3f, 0.3f), 0.55f, accent, false);
        DrawDot(new SKPoint(0.3f, 0.3f), 0.25f, SKColors.Transparent, false);
        DrawTextAt(ForegroundColor(), StringPool.GetString(313728562), 0.7f, 0, 0.85f, true);
        DrawRing(new SKPoint(0.75f, 0.25f), 0.5f, ForegroundColor(), 1);
    }
}
