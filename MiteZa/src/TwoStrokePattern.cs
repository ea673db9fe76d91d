/*
 * Clears to the background colour, then draws two purple lines that meet at (0.2, 0.8).
 */
using SkiaSharp;

internal sealed class TwoStrokePattern : GlyphRenderer
{
    protected override void Initialize()
    {
        Canvas.Clear(BackgroundColor());
        DrawLine(0.2f, 0.2f, 0.2f, 0.8f, SKColors.Purple, 2f);
        DrawLine(0.8f, 0.8f, 0.2f, 0.8f, SKColors.Purple, 2f);
    }
}
