// ReSharper disable UnusedMemberInSuper.Global

// ReSharper disable StringLiteralTypo

using System.Collections.Concurrent;
using SkiaSharp;

/// <summary>
/// Draws its glyph in Initialize from a text label keyed by SecondaryKey, a foreground-coloured
/// rectangle and a shadow-coloured triangle, all in coordinates between 0 and 1.
/// </summary>
internal sealed class ExposureCurvePage : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawTextAt( ForegroundColor(), SecondaryKey, 0f, 0f, 1f, false );

        DrawRectangle( 0.1f, 0.8f, 0.8f, 0.1f, ForegroundColor(), false, 1f );

        DrawPolygon( new SKPoint[] { new( 0.45f, 0.45f ), new( 0.95f, 0.45f ), new( 0.7f, 0.8f ), }, UiTheme.GetShadowColor(), false,
            StringPool.GetString( 313769862 ), 1f );
    }
}
