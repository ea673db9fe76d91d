/// <summary>
/// Draws an X from corner to corner between 0.15 and 0.85. When AppBootstrap.IsCrossPlatform is
/// set, it uses plain red lines at 4. Otherwise red lines at 3 go over foreground-coloured lines at
/// 5, which outlines the cross.
/// </summary>
internal sealed class CrossGuidePainter : GlyphRenderer
{
    protected override void Initialize()
    {
        if(AppBootstrap.IsCrossPlatform)
        {
            DrawLine(0.15f, 0.15f, 0.85f, 0.85f, SkiaSharp.SKColors.Red, 4);
            DrawLine(0.85f, 0.15f, 0.15f, 0.85f, SkiaSharp.SKColors.Red, 4);
            return;
        }
        DrawLine(0.15f, 0.15f, 0.85f, 0.85f, ForegroundColor(), 5);
        DrawLine(0.85f, 0.15f, 0.15f, 0.85f, ForegroundColor(), 5);
        DrawLine(0.15f, 0.15f, 0.85f, 0.85f, SkiaSharp.SKColors.Red, 3);
        DrawLine(0.85f, 0.15f, 0.15f, 0.85f, SkiaSharp.SKColors.Red, 3);
    }
}
