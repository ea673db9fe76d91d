internal sealed class CheckerboardScene3 : GlyphRenderer
{
    /// <summary>
    /// Draws a 4 by 4 grid in quarter-size cells: cells with i greater than j take the foreground
    /// colour, the diagonal is gray and the rest take the background colour.
    /// </summary>
    protected override void Initialize()
    {
        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                var color = BackgroundColor();

                if (i > j)
                    color = ForegroundColor();

                if (i == j)
                    color = SkiaSharp.SKColors.Gray;

                this.DrawRectangle((i * 0.25f), (j * 0.25f), 0.25f, 0.25f, color, false, 1f);
            }
        }

        // Second pass draws a gray outline around each of the 16 cells on top of the fills.
        for (int k = 0; k < 4; k++)
        {
            for (int l = 0; l < 4; l++)
            {
                this.DrawRectangle((k * 0.25f), (l * 0.25f), 0.25f, 0.25f, SkiaSharp.SKColors.Gray, true, 1f);
            }
        }
    }
}

internal sealed class MarkerScene : GlyphRenderer
{
    protected override void Initialize()
    {
        // Uses 0.9 so the square is centred on the red dot at 0.45.
        this.DrawRectangle(0f, 0f, 0.9f, 0.9f, ForegroundColor(), true, 1f);
        this.DrawDot(new SkiaSharp.SKPoint(0.45f, 0.45f), 0.2f, SkiaSharp.SKColors.Red, false);
    }
}
