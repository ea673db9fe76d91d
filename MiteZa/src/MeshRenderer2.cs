/*
 * Draws coloured triangles through the GL device service. BuildFaceBuffers and BuildQuadBuffers
 * expand each quad into six vertices on the CPU and pass them to SetBuffers. ResetState then
 * creates a vertex array, with positions at attribute 0 and colours at attribute 1, and uploads
 * the stored arrays. DrawTriangles and ApplyTransform draw ItemCount vertices from that vertex
 * array, and ApplyTransform wraps the draw with the material manager's orientation and program
 * reset.
 */
using System;
using System.Collections.Generic;

internal sealed class MeshRenderer2 : RenderItem
{
    public MeshRenderer2(string name) : base(name, 3)
    {
    }

    private Vector32[] vertices;
    private Vector32[] colors;
    /// <summary>
    /// SetBuffers must have run first, because both arrays are read here. Each call generates a new
    /// vertex array and two new buffers into the handle fields.
    /// </summary>
    public override void ResetState()
    {
        AppBootstrap.GetDeviceService().GlGenVertexArrays(1, out this.LayoutHandle);
        AppBootstrap.GetDeviceService().GlBindVertexArray(this.LayoutHandle);
        this.BoundsHandle = AppBootstrap.GetDeviceService().GlGenBuffer();
        this.RotationHandle = AppBootstrap.GetDeviceService().GlGenBuffer();
        AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, this.BoundsHandle);
        AppBootstrap.GetDeviceService().GlBufferData<Vector32>(BufferTarget.ArrayBuffer, new System.IntPtr(vertices.Length * Vector32.SizeInBytes), vertices, BufferUsageHint.StaticDraw);
        // Positions use three floats per vertex with a stride of one Vector32 and no
        // normalization.
        AppBootstrap.GetDeviceService().GlVertexAttribPointer(0, 3, VertexAttribPointerType.Float, false, Vector32.SizeInBytes, 0);
        AppBootstrap.GetDeviceService().GlEnableVertexAttribArray(0);
        AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, this.RotationHandle);
        AppBootstrap.GetDeviceService().GlBufferData<Vector32>(BufferTarget.ArrayBuffer, new System.IntPtr(colors.Length * Vector32.SizeInBytes), colors, BufferUsageHint.StaticDraw);
        // Colours use the same layout but with normalization enabled.
        AppBootstrap.GetDeviceService().GlVertexAttribPointer(1, 3, VertexAttribPointerType.Float, true, Vector32.SizeInBytes, 0);
        AppBootstrap.GetDeviceService().GlEnableVertexAttribArray(1);
        // Unbinding leaves no vertex array or array buffer bound, so later GL calls elsewhere
        // cannot alter this layout.
        AppBootstrap.GetDeviceService().GlBindVertexArray(0);
        AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, 0);
    }
    protected override void UpdateBuffers()
    {
    }
    public void ApplyTransform(Matrix42 transform)
    {
        // Nothing is drawn when TryUpdate returns false.
        if (!this.TryUpdate())
        {
            return;
        }
        OrientationTool2 tool = ServiceLocator.GetMaterialManager();
        // The orientation is applied before the draw, and ResetProgram is called after the vertex
        // array is unbound.
        tool.ApplyOrientation(transform);
        GlApi gl = AppBootstrap.GetDeviceService();
        gl.GlBindVertexArray(this.LayoutHandle);
        AppBootstrap.GetDeviceService().GlDrawArrays(PrimitiveType.Triangles, 0, this.ItemCount);
        AppBootstrap.GetDeviceService().GlBindVertexArray(0);
        ServiceLocator.GetMaterialManager().ResetProgram();
    }
    public void DrawTriangles()
    {
        if (!this.TryUpdate())
        {
            return;
        }
        AppBootstrap.GetDeviceService().GlBindVertexArray(this.LayoutHandle);
        AppBootstrap.GetDeviceService().GlDrawArrays(PrimitiveType.Triangles, 0, this.ItemCount);
        AppBootstrap.GetDeviceService().GlBindVertexArray(0);
    }
    public void BuildFaceBuffers(System.Collections.Generic.List<Quad> a, Vector32 d)
    {
        // Each quad becomes two triangles, TopLeft-TopRight-BottomRight and
        // TopLeft-BottomRight-BottomLeft. Three quads therefore yield 18 vertices, all given the
        // single colour d.
        Vector32[] array = new Vector32[a.Count * 6];
        Vector32[] array2 = new Vector32[a.Count * 6];
        int num = 0;
        foreach (Quad current in a)
        {
            array[num * 6] = current.TopLeft;
            array[num * 6 + 1] = current.TopRight;
            array[num * 6 + 2] = current.BottomRight;
            array[num * 6 + 3] = current.TopLeft;
            array[num * 6 + 4] = current.BottomRight;
            array[num * 6 + 5] = current.BottomLeft;
            num++;
        }
        for (int i = 0; i < array2.Length; i++)
        {
            array2[i] = d;
        }
        this.SetBuffers(array, array2);
    }
    public void BuildQuadBuffers(List<QuadNode> a, List<ColorValue> d, float o)
    {
        // Quads are flattened to height o from their Min and Max XY, using the same two-triangle
        // order as BuildFaceBuffers.
        Vector32[] array = new Vector32[a.Count * 6];
        Vector32[] array2 = new Vector32[a.Count * 6];
        int num = 0;
        foreach (QuadNode current in a)
        {
            array[num * 6] = new Vector32(current.Min.VectorX, current.Min.VectorY, o);
            array[num * 6 + 1] = new Vector32(current.Max.VectorX, current.Min.VectorY, o);
            array[num * 6 + 2] = new Vector32(current.Max.VectorX, current.Max.VectorY, o);
            array[num * 6 + 3] = new Vector32(current.Min.VectorX, current.Min.VectorY, o);
            array[num * 6 + 4] = new Vector32(current.Max.VectorX, current.Max.VectorY, o);
            array[num * 6 + 5] = new Vector32(current.Min.VectorX, current.Max.VectorY, o);
            num++;
        }
        // Colours d[0] to d[3] follow the Min-Min, Max-Min, Max-Max and Min-Max corners of the
        // first six vertices. d needs at least four entries, and a needs at least one quad.
        array2[0] = d[0].ToVector32();
        array2[1] = d[1].ToVector32();
        array2[2] = d[2].ToVector32();
        array2[3] = d[0].ToVector32();
        array2[4] = d[2].ToVector32();
        array2[5] = d[3].ToVector32();
        this.SetBuffers(array, array2);
    }
    /// <summary>
    /// Only stores the arrays and the vertex count; nothing reaches the GPU until ResetState
    /// uploads them.
    /// </summary>
    public void SetBuffers(Vector32[] a, Vector32[] d)
    {
        this.vertices = a;
        this.colors = d;
        this.ItemCount = a.Length;
    }
}
