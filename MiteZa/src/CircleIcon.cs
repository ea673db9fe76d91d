/*
 * Draws a foreground disc ringed by smaller dots, then covers its center with a background-colored
 * disc.
 */
using SkiaSharp;
using System;

internal sealed class CircleIcon : GlyphRenderer
{
    protected override void Initialize()
    {
        var color1 = ForegroundColor();
        DrawDot(new(0.5f, 0.5f), 0.8f, color1, false);

        // Steps the angle by a quarter of pi around the circle, placing each dot at radius 0.35
        // about the center.
        for (var i = 0d; i < Math.PI * 2f; i += Math.PI / 4f)
        {
            var x = 0.35f * Math.Cos(i) + 0.5f;
            var y = 0.35f * Math.Sin(i) + 0.5f;
            DrawDot(new((float)x, (float)y), 0.25f, color1, false);
        }

        var color2 = BackgroundColor();
        DrawDot(new(0.5f, 0.5f), 0.4f, color2, false);
    }
}
