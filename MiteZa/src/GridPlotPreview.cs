/*
 * Initialize draws a fixed preview glyph: a light gray background polygon spanning x 0 to 1 and y
 * 0 to 0.5, four gray horizontal segments shifted 0.1 to the right for each 0.2 drop in y, and a
 * thicker line in ForegroundColor() across y 0.95.
 */
using SkiaSharp;

    internal sealed class GridPlotPreview : GlyphRenderer
    {

        protected override void Initialize()
        {
            //canvasBackground
            this.DrawPolygon(new SKPoint[] {
    new SKPoint(0, 0),
    new SKPoint(0, 0.5f),
    new SKPoint(1,0.5f),
    new SKPoint(1, 0)
            
            }, SKColors.LightGray, false, StringPool.GetString(313769862), 1);

            //Layers
            this.DrawLine(0.2f, 0.7f, 0.5f, 0.7f, SKColors.Gray, 2);
            this.DrawLine(0.3f, 0.5f, 0.6f, 0.5f, SKColors.Gray, 2);
            this.DrawLine(0.4f, 0.3f, 0.7f, 0.3f, SKColors.Gray, 2);
            this.DrawLine(0.5f, 0.1f, 0.8f, 0.1f, SKColors.Gray, 2);


            this.DrawLine(0, 0.95f, 0.7f, 0.95f, ForegroundColor(), 3);
        }
    }
