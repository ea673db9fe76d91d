/*
 * Two icon renderers that draw in coordinates from 0 to 1 inside Initialize. SingleSupportPreview
 * draws two line pairs and a triangle, and InfillPreview draws a stepped block of cells and a
 * triangle.
 */
using System.Text;

/// <summary>
/// 支撑梯
/// </summary>
sealed class SingleSupportPreview : GlyphRenderer
{
    protected override void Initialize()
    {
        this.DrawLine(0f, 0f, 0f, 1f, UiTheme.GetOutlineColor(), 2f);
        this.DrawLine(0.4f, 0f, 0f, 0.4f, UiTheme.GetOutlineColor(), 2f);
        // The gray pair repeats the outline pair shifted by 0.5 in the first and third arguments.
        this.DrawLine(0.5f, 0f, 0.5f, 1, SkiaSharp.SKColors.Gray, 2f);
        this.DrawLine(0.9f, 0f, 0.5f, 0.4f, SkiaSharp.SKColors.Gray, 2f);
        this.DrawPolygon(
            new SkiaSharp.SKPoint[]
            {
                new SkiaSharp.SKPoint(0.25f,0.5f),
                new SkiaSharp.SKPoint(0.6f,0.75f),
                new SkiaSharp.SKPoint(0.25f,1f)
            },
            this.ForegroundColor(), false, StringPool.GetString(313769862), 1f);
    }
}

/// <summary>
/// 用于支撑结构的呈现（普通支撑）
/// </summary>
sealed class InfillPreview : GlyphRenderer
{
    protected override void Initialize()
    {
        //以矩形为主体背景画布，每块都呈对角分布
        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                SkiaSharp.SKColor bc = BackgroundColor();
                // Only cells with i > j are drawn, 6 of the 16. Each is drawn twice: first in the
                // foreground colour with false, then in gray with true. For i = 2 and j = 1 the
                // cell starts at (0.5, 0.25).
                if (i > j)
                {
                    bc = ForegroundColor();
                    this.DrawRectangle(i * 0.25f, j * 0.25f, 0.25f, 0.25f, bc, false, 1f);
                    this.DrawRectangle(i * 0.25f, j * 0.25f, 0.25f, 0.25f, SkiaSharp.SKColors.Gray, true, 1f);
                }
            }
        }
        this.DrawPolygon(
            new SkiaSharp.SKPoint[]
            {
                new SkiaSharp.SKPoint(0.45f,0.35f),
                new SkiaSharp.SKPoint(0.4f,0.8f),
                new SkiaSharp.SKPoint(0.1f,0.5f)
            },
            UiTheme.GetShadowColor(), false, StringPool.GetString(313769862), 1f);
    }
}
