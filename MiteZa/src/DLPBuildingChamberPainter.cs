/*
 * Two glyph renderers, each building its picture in Initialize by calling GlyphRenderer drawing
 * helpers in the order written. Positions are fractions of the glyph, mostly between 0 and 1.
 */
using SkiaSharp;

/// <summary>
/// Draws a glyph made of a rectangle, two polygons and a text label.
/// </summary>
internal sealed class ShapesScene : GlyphRenderer
{
    /// <inheritdoc/>
    protected override void Initialize()
    {
        DrawRectangle(0.2f, 0.2f, 0.6f, 0.6f, SKColors.Gray, true, 1.0f);
        SKPoint[] firstPoints =
        [
            new SKPoint(0.9f, 0.0f),
            new SKPoint(1.0f, 0.1f),
            new SKPoint(0.5f, 0.6f),
            new SKPoint(0.4f, 0.5f)
        ];

        SKColor firstColor = UiTheme.GetFillColor();
        var firstFilled = false;
        var firstLabel = StringPool.GetString(313769862);
        float firstWidth = 1.0f;

        // Both polygons share the same color, unfilled flag, label key and width, and differ only
        // in their points.
        DrawPolygon(firstPoints, firstColor, firstFilled, firstLabel, firstWidth);
        SKPoint[] secondPoints =
        [
            new SKPoint(0.5f, 0.0f),
            new SKPoint(1.0f, 0.0f),
            new SKPoint(1.0f, 0.5f)
        ];

        SKColor secondColor = UiTheme.GetFillColor();
        var secondFilled = false;
        var secondLabel = StringPool.GetString(313769862);
        float secondWidth = 1.0f;

        DrawPolygon(secondPoints, secondColor, secondFilled, secondLabel, secondWidth);
        // This rectangle comes after both polygons and uses the background color unfilled. Its
        // coordinates reach past 0 and 1, beyond every other shape here.
        DrawRectangle(-0.1f, 0.4f, 1.2f, 0.6f, BackgroundColor(), false, 1.0f);
        DrawTextAt(ForegroundColor(), StringPool.GetString(313732830), 0.0f, 0.4f, 1.0f, false);
    }
}

/// <summary>
/// Draws a glyph made of two dots and a checkmark.
/// </summary>
internal sealed class CirclesScene : GlyphRenderer
{
    /// <inheritdoc/>
    protected override void Initialize()
    {
        // The marker-colored dot is issued first, the fill-colored dot at (0.75, 0.25) second, and
        // the checkmark last.
        DrawDot(new SKPoint(0.5f, 0.5f), 0.6f, UiTheme.GetMarkerColor(), true);
        DrawDot(new SKPoint(0.75f, 0.25f), 0.5f, UiTheme.GetFillColor(), true);
        DrawCheckmark(0.0f, 0.0f);
    }
}
