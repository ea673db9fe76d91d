/*
 * Draws a theme-filled center dot, a red arc sweeping 180 degrees, and a checkmark offset by
 * (-0.1, 0.1).
 */
using SkiaSharp;

sealed class ArcSymbolDrawing : GlyphRenderer
{
    protected override void Initialize()
    {
        {
            this.DrawDot(new SKPoint(0.5f, 0.5f), 0.8f, UiTheme.GetFillColor(), false);
        }

        {
            this.DrawArc(SKColors.Red, 0.1f, 0.1f, 0.8f, 0.8f, 0f, 180f, false, 1f);
        }

        {
            this.DrawCheckmark(-0.1f, 0.1f);
        }
    }
}
