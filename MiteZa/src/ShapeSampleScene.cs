using SkiaSharp;

/// <summary>
/// The group selection icon.
/// </summary>
internal sealed class ShapeSampleScene : GlyphRenderer
{
    /// <inheritdoc/>
    protected override void Initialize()
    {
        // Dashed selection rectangle of the icon
        DrawDashedLine(0.1f, 0.1f, 0.8f, 0.1f, ForegroundColor(), OutlineWidth);
        // The four dashed edges enclose the box from 0.1 to 0.8 wide and 0.1 to 0.7 high.
        DrawDashedLine(0.1f, 0.1f, 0.1f, 0.7f, ForegroundColor(), OutlineWidth);
        DrawDashedLine(0.8f, 0.1f, 0.8f, 0.7f, ForegroundColor(), OutlineWidth);
        DrawDashedLine(0.1f, 0.7f, 0.8f, 0.7f, ForegroundColor(), OutlineWidth);

        var points = new[] // Form the cursor shape
        {
            new SKPoint(0.4f, 0.4f),
            new SKPoint(0.9f, 0.6f),
            new SKPoint(0.6f, 0.9f)
        };
        // Cursor tail outline
        DrawLine(0.7f, 0.7f, 1f, 1f, SKColors.Black, 3f);
        DrawPolygon(points, SKColors.White, true, StringPool.GetString(313722127), 1f);
        // Cursor tail fill
        DrawLine(0.7f, 0.7f, 0.95f, 0.95f, SKColors.White, 2f);
    }
}
