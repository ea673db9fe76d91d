/*
 * Keeps a triangle list of positions and texture coordinates, uploads them to a vertex array with
 * two buffers, and draws them. The transform, colour and layer are set through ServiceLocator's
 * export or preview manager. SetBuffers only stores the arrays and the vertex count. ResetState
 * reads those arrays, so it must run after SetBuffers, and GPU data changes only when ResetState
 * runs again. Each rectangle from a QuadNode becomes six vertices (two triangles), and the
 * single-array SetBuffers assigns matching texture coordinates six at a time. The static DrawQuad
 * methods draw the viewport's shared SupportQuad instead of this instance.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using SkiaSharp;
using H = ServiceLocator;

/// <summary>
/// 模型支撑绘制器
/// </summary>
sealed class QuadRenderer : RenderItem
{
    public QuadRenderer(string name) : base(name, 3)
    {
    }

    private Vector2[] uvData;

    private Vector32[] vertexData;

    public override void ResetState()
    {
        // Attribute 0 takes three floats per vertex from the position buffer, and attribute 1
        // takes two floats from the texture-coordinate buffer. Each buffer is bound before its
        // GlVertexAttribPointer call because OpenGL records the currently bound array buffer in
        // that attribute.
        AppBootstrap.GetDeviceService().GlGenVertexArrays(1, out this.LayoutHandle);
        AppBootstrap.GetDeviceService().GlBindVertexArray(this.LayoutHandle);

        // BoundsHandle receives the positions and RotationHandle the texture coordinates.
        this.BoundsHandle = AppBootstrap.GetDeviceService().GlGenBuffer();
        this.RotationHandle = AppBootstrap.GetDeviceService().GlGenBuffer();

        AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, BoundsHandle);
        AppBootstrap.GetDeviceService().GlBufferData(BufferTarget.ArrayBuffer,
            (IntPtr)(this.vertexData.Length * Vector32.SizeInBytes), this.vertexData, BufferUsageHint.StaticDraw);
        AppBootstrap.GetDeviceService().GlVertexAttribPointer(0, 3, VertexAttribPointerType.Float, false, Vector32.SizeInBytes, 0);
        AppBootstrap.GetDeviceService().GlEnableVertexAttribArray(0);

        AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, RotationHandle);
        AppBootstrap.GetDeviceService().GlBufferData(BufferTarget.ArrayBuffer,
            (IntPtr)(this.uvData.Length * Vector2.SizeInBytes), this.uvData, BufferUsageHint.StaticDraw);
        AppBootstrap.GetDeviceService().GlVertexAttribPointer(1, 2, VertexAttribPointerType.Float, true, Vector2.SizeInBytes, 0);
        AppBootstrap.GetDeviceService().GlEnableVertexAttribArray(1);

        // Unbinding leaves no vertex array or array buffer bound for later code, while the
        // attribute setup stays stored in LayoutHandle.
        AppBootstrap.GetDeviceService().GlBindVertexArray(0);
        AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, 0);
    }

    protected override void UpdateBuffers()
    {
    }

    public void Draw()
    {
        if (!this.TryUpdate())
        {
            return;
        }

        //渲染
        AppBootstrap.GetDeviceService().GlBindVertexArray(this.LayoutHandle);
        // ItemCount counts vertices, so 2 rectangles give 12 vertices and 4 triangles.
        AppBootstrap.GetDeviceService().GlDrawArrays(PrimitiveType.Triangles, 0, this.ItemCount);
        AppBootstrap.GetDeviceService().GlBindVertexArray(0);
    }

    public void Draw(Matrix42 a)
    {
        if (!this.TryUpdate())
        {
            return;
        }

        // Uses opaque black on the normal layer. The nested Draw() repeats the TryUpdate check.
        H.GetExportManager().RecordLayout(a, new ColorValue(0, 0, 0, 1f), DrawLayer.Normal);
        this.Draw();
        H.GetExportManager().ResetProgram();
    }

    public void DrawSelected(Matrix42 a, uint d)
    {
        // Unlike the other instance overloads, this one has no TryUpdate check of its own. The
        // Draw() call below still makes that check, after culling is off and the selection program
        // is set, and d passes unchanged to UpdateSelection.
        AppBootstrap.GetDeviceService().GlDisable(EnableCap.CullFace);

        H.GetPreviewManager().UpdateSelection(a, OverlayMode.Depth, d, false);
        this.Draw();
        H.GetPreviewManager().ResetProgram();

        AppBootstrap.GetMainForm().Viewport.ApplyGuideState();
    }

    public void Draw(Matrix42 a, ColorValue d, DrawLayer o)
    {
        if (!this.TryUpdate())
        {
            return;
        }

        H.GetExportManager().RecordLayout(a, d, o);
        this.Draw();
        H.GetExportManager().ResetProgram();
    }

    public void Draw(float a, float d, float o, float t, float w)
    {
        if (!this.TryUpdate())
        {
            return;
        }

        // The z translation is fixed at 1, so only a and d move the item; for a = 2 and d = 3 the
        // translation is (2, 3, 1).
        Matrix42 translation = Matrix42.CreateTranslation(a, d, 1f);
        Matrix42 rotation = Matrix42.CreateRotation(o, t, w);
        Matrix42 matrix = translation * rotation;
        this.Draw(matrix);
    }

    public void Draw(float a, float d, float o, float t, float w, ColorValue vec4, DrawLayer layer)
    {
        if (!this.TryUpdate())
        {
            return;
        }

        // Builds the same matrix as the five-float overload, then draws with the given colour and
        // layer.
        Matrix42 translation = Matrix42.CreateTranslation(a, d, 1f);
        Matrix42 rotation = Matrix42.CreateRotation(o, t, w);
        Matrix42 matrix = translation * rotation;
        this.Draw(matrix, vec4, layer);
    }

    public static void DrawQuad(Vector32 a, float x, float y, Vector32 axis)
    {
        // The shared SupportQuad is turned so Up lines up with axis, then spun by a, then moved
        // to (x, y, 1).
        Matrix42 transform =
                      Matrix42.CreateTranslation(x, y, 1f)
                      * Matrix42.CreateRotationBetween(Vector32.Up, axis, Vector32.Zero)
                      * Matrix42.CreateRotation(a);

        // Draws in white on the normal layer.
        H.GetExportManager().RecordLayout(transform, new ColorValue(1f, 1f, 1f, 1f), DrawLayer.Normal);
        AppBootstrap.GetMainForm().Viewport.SupportQuad.Draw();

        H.GetExportManager().ResetProgram();
    }

    public static void DrawQuad(Vector32 a, float x, float y, Vector32 axis, ColorValue color)
    {
        Matrix42 transform =
                      Matrix42.CreateTranslation(x, y, 1f)
                      * Matrix42.CreateRotationBetween(Vector32.Up, axis, Vector32.Zero)
                      * Matrix42.CreateRotation(a);

        // Draws in the given colour on the overlay layer, unlike the white normal-layer overload
        // above.
        H.GetExportManager().RecordLayout(transform, color, DrawLayer.Overlay);
        AppBootstrap.GetMainForm().Viewport.SupportQuad.Draw();

        H.GetExportManager().ResetProgram();
    }

    public static void DrawQuadIndexed(Vector32 a, float x, float y, Vector32 axis, uint d)
    {
        Matrix42 transform =
                      Matrix42.CreateTranslation(x, y, 1f)
                      * Matrix42.CreateRotationBetween(Vector32.Up, axis, Vector32.Zero)
                      * Matrix42.CreateRotation(a);

        // Uses the same transform as DrawQuad. Culling is off for the selection pass, and d passes
        // unchanged to UpdateSelection.
        AppBootstrap.GetDeviceService().GlDisable(EnableCap.CullFace);

        H.GetPreviewManager().UpdateSelection(transform, OverlayMode.Depth, d, false);
        AppBootstrap.GetMainForm().Viewport.SupportQuad.Draw();
        H.GetPreviewManager().ResetProgram();

        AppBootstrap.GetMainForm().Viewport.ApplyGuideState();
    }

    public void SetBuffers(Vector32[] vertices)
    {
        // There is one texture coordinate per vertex. The loop covers length / 6 groups, so with
        // 14 vertices it fills 12 and the last 2 stay (0, 0).
        Vector2[] uvs =
            new Vector2[vertices.Length];

        for (int a = 0; a < uvs.Length / 6; a++)
        {
            // The six values match the corner order of the QuadNode overload: Min/Min, Max/Min,
            // Max/Max, Min/Min, Max/Max and Min/Max map to (0,0), (1,0), (1,1), (0,0), (1,1) and
            // (0,1).
            uvs[a * 6] = new Vector2(0, 0);
            uvs[a * 6 + 1] = new Vector2(1f, 0);
            uvs[a * 6 + 2] = new Vector2(1f, 1f);
            uvs[a * 6 + 3] = new Vector2(0, 0);
            uvs[a * 6 + 4] = new Vector2(1f, 1f);
            uvs[a * 6 + 5] = new Vector2(0, 1f);
        }

        this.SetBuffers(vertices, uvs);
    }

    public void SetBuffers(List<QuadNode> vertices, float z)
    {
        // Each node gives six vertices. An empty list gives empty arrays and an ItemCount of zero.
        Vector32[] points = new Vector32[vertices.Count * 6];

        int index = 0;
        foreach (QuadNode a in vertices)
        {
            //第一个三角形
            points[index * 6] = new Vector32(a.Min.X, a.Min.Y, z);
            points[index * 6 + 1] = new Vector32(a.Max.X, a.Min.Y, z);
            points[index * 6 + 2] = new Vector32(a.Max.X, a.Max.Y, z);
            //第二个三角形
            points[index * 6 + 3] = new Vector32(a.Min.X, a.Min.Y, z);
            points[index * 6 + 4] = new Vector32(a.Max.X, a.Max.Y, z);
            points[index * 6 + 5] = new Vector32(a.Min.X, a.Max.Y, z);

            ++index;
        }

        //顶点
        this.SetBuffers(points);
    }

    public void SetBuffers(Vector32[] vertices, Vector2[] uvs)
    {
        this.vertexData = vertices;
        this.uvData = uvs;

        // The arrays are kept by reference and uvs is not checked against vertices; ItemCount
        // follows the vertex array alone.
        this.ItemCount = vertices.Length;
    }
}
