/*
 * Draws four triangles in the theme fill color that tile a strip running from the left edge toward
 * the upper right, then three red lines along their outer right-hand edges. Each triangle shares
 * one edge with the next, and all four use the same name string and scale 1.
 */
using SkiaSharp;

internal sealed class TrianglePathSampleA : GlyphRenderer
{
    protected override void Initialize()
    {
        // The first three triangles fan out from (0,0). Each one reuses the previous triangle's
        // last vertex as its second.
        SKPoint[] verts1 = new SKPoint[] { new SKPoint(0, 0), new SKPoint(0.8f, 0), new SKPoint(0.8f, 0.3f) };
        SKColor col1 = UiTheme.GetFillColor();
        bool isstaticdata1 = true;
        string name1 = StringPool.GetString(313722708);
        float scale1 = 1;

        DrawPolygon(verts1, col1, isstaticdata1, name1, scale1);

        // Shares the edge (0,0) to (0.8,0.3) with the first triangle.
        SKPoint[] verts2 = new SKPoint[] { new SKPoint(0, 0), new SKPoint(0.8f, 0.3f), new SKPoint(0.3f, 0.6f) };
        SKColor col2 = UiTheme.GetFillColor();
        bool isstaticdata2 = true;
        string name2 = StringPool.GetString(313722708);
        float scale2 = 1;

        DrawPolygon(verts2, col2, isstaticdata2, name2, scale2);

        // Shares the edge (0,0) to (0.3,0.6) with the second triangle, and its last vertex reaches
        // the bottom-left corner (0,1).
        SKPoint[] verts3 = new SKPoint[] { new SKPoint(0, 0), new SKPoint(0.3f, 0.6f), new SKPoint(0, 1) };
        SKColor col3 = UiTheme.GetFillColor();
        bool isstaticdata3 = true;
        string name3 = StringPool.GetString(313722708);
        float scale3 = 1;

        DrawPolygon(verts3, col3, isstaticdata3, name3, scale3);

        // The fourth triangle pivots on (0,1) instead, sharing the edge (0,1) to (0.3,0.6) with
        // the third.
        SKPoint[] verts4 = new SKPoint[] { new SKPoint(0, 1), new SKPoint(0.3f, 0.6f), new SKPoint(0.3f, 1) };
        SKColor col4 = UiTheme.GetFillColor();
        bool isstaticdata4 = true;
        string name4 = StringPool.GetString(313722708);
        float scale4 = 1;

        DrawPolygon(verts4, col4, isstaticdata4, name4, scale4);

        // The red lines join (0.8,0), (0.8,0.3), (0.3,0.6) and (0.3,1) into one path. Each segment
        // is an edge that no other triangle shares, taken from the first, second and fourth
        // triangles in turn, and the lines are issued after all the fills.
        DrawLine(0.8f, 0, 0.8f, 0.3f, SKColors.Red, 2);
        DrawLine(0.3f, 0.6f, 0.8f, 0.3f, SKColors.Red, 2);
        DrawLine(0.3f, 0.6f, 0.3f, 1, SKColors.Red, 2);
    }
}
