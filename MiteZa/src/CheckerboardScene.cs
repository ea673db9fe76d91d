/// <summary>
/// Paints a 4 by 4 grid of 0.25-sized cells covering 0 to 1 on both axes. Cells with x greater than
/// y are gray, the diagonal is light gray, and the rest use the background colour. A second pass
/// then draws every cell again.
/// </summary>
internal sealed class CheckerboardScene : GlyphRenderer
{
    protected override void Initialize()
    {
        //generate board
        for (int x = 0; x < 4; ++x)
        {
            for (int y = 0; y < 4; ++y)
            {
                SkiaSharp.SKColor acolor = this.BackgroundColor();
                if ((x > y))
                {
                    acolor = SkiaSharp.SKColors.Gray;
                }
                if (x == y)
                {
                    acolor = SkiaSharp.SKColors.LightGray;
                }
                this.DrawRectangle(x * 0.25f, y * 0.25f, 0.25f, 0.25f, acolor, false, 1f);
            }
        }
        // This runs after all cells are coloured, so every cell is drawn again in gray with the
        // flag set to true, on top of the colour pass.
        for (int x = 0; x < 4; ++x)
        {
            for (int y = 0; y < 4; ++y)
            {
                this.DrawRectangle(x * 0.25f, y * 0.25f, 0.25f, 0.25f, SkiaSharp.SKColors.Gray, true, 1f);
            }
        }
    }
}
