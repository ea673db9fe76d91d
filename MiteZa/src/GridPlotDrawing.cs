/*
 * Draws vertical outline-colored hatch lines that all end at y=0.95, an accent quadrilateral over
 * them, and a baseline along y=0.95.
 */
using SkiaSharp;

sealed class GridPlotDrawing : GlyphRenderer
{
    protected override void Initialize()
    {
        {
            float MainInputR = 0.2f;
            float SubInputR = 0.1f;

            // Each step moves x right by 0.1 and the line's top y down by 0.1 (x=0.1 starts at
            // 0.2, x=0.2 at 0.3), so the lines get shorter as x grows.
            while (SubInputR < 0.7f)
            {
                this.DrawLine(SubInputR, MainInputR, SubInputR, 0.95f, UiTheme.GetOutlineColor(), 1f);

                MainInputR += 0.1f;
                SubInputR += 0.1f;
            }

            MainInputR = 0.6f;

            // From x=0.7 the top runs back 0.6, 0.5, 0.4, so the lines lengthen again toward the
            // right edge.
            for (float lineX = 0.7f; lineX < 1f; lineX += 0.1f)
            {
                this.DrawLine(lineX, MainInputR, lineX, 0.95f, UiTheme.GetOutlineColor(), 1f);
                MainInputR -= 0.1f;
            }

            SKPoint[] ds0 = 
            { 
                new SKPoint(0.05f, 0.2f), new SKPoint(0.6f, 0.8f), 
                new SKPoint(0.95f, 0.4f), new SKPoint(0.2f, 0.05f) 
            };

            this.DrawPolygon(ds0, UiTheme.GetAccentColor(), false, StringPool.GetString(313769862), 1f);

            DrawLine(0.05f, 0.95f, 0.95f, 0.95f, UiTheme.GetPrimaryShadeColor(), 1f);
        }
    }
}
