using SkiaSharp;

/// <summary>
/// The page icon.
/// </summary>
internal sealed class CurveSampleScene : GlyphRenderer
{
    /// <inheritdoc/>
    protected override void Initialize()
    {
        // The coordinates are in a unit square. The top-right corner is cut from (0.6, 0) to (0.9,
        // 0.3).
        var points = new[] // Form the page shape with a cut corner
        {
            new SKPoint(0.1f, 0f),
            new SKPoint(0.1f, 1f),
            new SKPoint(0.9f, 1f),
            new SKPoint(0.9f, 0.3f),
            new SKPoint(0.6f, 0f)
        };
        DrawPolygon(points, SKColors.White, true, StringPool.GetString(313722127), 1f);
        // Draw the folded corner
        DrawLine(0.6f, 0f, 0.6f, 0.3f, SKColors.Black, OutlineWidth);
        DrawLine(0.6f, 0.3f, 0.9f, 0.3f, SKColors.Black, OutlineWidth);
    }
}
