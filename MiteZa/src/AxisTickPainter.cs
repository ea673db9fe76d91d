using SkiaSharp;

internal sealed class AxisTickPainter : GlyphRenderer
{
    /// <summary>
    /// Five ticks, 0.18 apart, at y = 1, 0.82, 0.64, 0.46 and 0.28.
    /// </summary>
    protected override void Initialize()
    {
        for (int i = 0; i < 5; i++)
        {
            DrawLine(0.15F, 1F - i * 0.18F, 1, 1F - i * 0.18F, UiTheme.GetFillColor(), 2F);
        }

        // The cross is drawn wide in the background colour first, then narrower in green. This
        // leaves a halo that separates it from the ticks.
        DrawLine(0.75F, 0F, 0.75F, 0.5F, BackgroundColor(), 5F);
        DrawLine(0.5F, 0.25F,1F,0.25F, BackgroundColor(), 5F);
        DrawLine(0.75F, 0F, 0.75F, 0.5F, SKColors.ForestGreen, 3F);
        DrawLine(0.5F, 0.25F, 1F, 0.25F, SKColors.ForestGreen, 3F);
    }
}
