/*
 * Keeps a growable list of triangle vertices, each paired with a color converted by
 * SkiaHelpers.ToHsv, in two arrays of the same length. It mirrors both arrays into two GPU array
 * buffers, which a vertex array binds to attributes 0 and 1. The Add methods write at ItemCount,
 * grow the arrays through EnsureCapacity and call RequestUpdate. DrawTransformed passes through
 * the base TryUpdate before drawing ItemCount vertices as triangles. ResetState creates
 * LayoutHandle, BoundsHandle and RotationHandle, which UpdateBuffers and the draw then use.
 */
using System;
using System.Collections.Generic;

internal sealed class ColoredMesh : RenderItem
{
    private int vertCapacity;
    private Vector32[] vertices;
    private Vector32[] colors;

    /// <summary>
    /// constructor
    /// </summary>
    /// <param name="vertCapacity"></param>
    /// <param name="name"></param>
    public ColoredMesh(int vertCapacity, string name) : base(name, 1)
    {
        // The starting length of both arrays; EnsureCapacity later raises vertCapacity whenever it
        // reallocates them.
        this.vertCapacity = vertCapacity;

        vertices = new Vector32[vertCapacity];    // vert
        colors = new Vector32[vertCapacity];    // col
    }

    /// <summary>
    /// Clear Buffer
    /// </summary>
    public void ClearBuffers()
    {
        // Only the count and contents are reset; arrays keep any length gained from growth.
        this.ItemCount = 0; //count = 0

        for (int i = 0; i < vertices.Length; i++)
        {
            vertices[i] = Vector32.Zero;
            colors[i] = Vector32.Zero;
        }
    }

    public void Add(Vector32 a, SkiaSharp.SKColor d)
    {
        EnsureCapacity(1);

        vertices[ItemCount] = a;
        // The color array holds the ToHsv result, not the raw SKColor channels, at the same index
        // as its vertex.
        colors[ItemCount] = SkiaHelpers.ToHsv(d);
        ItemCount++;
        RequestUpdate();
    }

    public void AddVertices(List<Vector32> a, List<SkiaSharp.SKColor> d)
    {
        // Colors are read from d by the same position as a, so d needs at least a.Count entries;
        // otherwise the List indexer throws after some vertices were already written.
        EnsureCapacity(a.Count);
        int counter = 0;
        foreach (var va in a)
        {
            vertices[ItemCount] = va;
            colors[ItemCount] = SkiaHelpers.ToHsv(d[counter]);
            ItemCount++;
            counter++;
        }
        RequestUpdate();
    }

    public void AddVerticesWithColor(List<Vector32> a, SkiaSharp.SKColor d)
    {
        EnsureCapacity(a.Count);
        int counter = 0;
        // The single color is converted once and reused for every vertex.
        var cd = SkiaHelpers.ToHsv(d);
        foreach (var va in a)
        {
            vertices[ItemCount] = va;
            colors[ItemCount] = cd;
            ItemCount++;
            counter++;
        }
        RequestUpdate();
    }

    private void EnsureCapacity(int a)
    {
        // Grows only when the needed total exceeds the current length; e.g. length 100, ItemCount
        // 98, adding 5 gives 103, then 193 after the 90-slot reserve.
        int num = a + ItemCount;
        if (num <= vertices.Length)
        {
            return;
        }
        num += 90; // reserve 30 triangles more.
        vertCapacity = num;
        int csy = ItemCount;

        Vector32[] newvert = new Vector32[vertCapacity];
        Array.Copy(vertices, newvert, vertices.Length);
        vertices = newvert;
        Vector32[] newcol = new Vector32[vertCapacity];
        Array.Copy(colors, newcol, colors.Length);
        colors = newcol;
        ItemCount = csy;
    }

    public override void ResetState()
    {
        AppBootstrap.GetDeviceService().GlGenVertexArrays(1, out LayoutHandle);
        AppBootstrap.GetDeviceService().GlBindVertexArray(LayoutHandle);

        BoundsHandle = AppBootstrap.GetDeviceService().GlGenBuffer();
        RotationHandle = AppBootstrap.GetDeviceService().GlGenBuffer();

        // Vertices
        AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, BoundsHandle);
        // The whole array is uploaded, not just ItemCount entries, so the buffer size follows the
        // capacity; attribute 0 reads 3 floats at offset 0 with a stride of Vector32.SizeInBytes.
        AppBootstrap.GetDeviceService().GlBufferData(BufferTarget.ArrayBuffer, new IntPtr(vertices.Length * Vector32.SizeInBytes), vertices, BufferUsageHint.StreamDraw);
        AppBootstrap.GetDeviceService().GlVertexAttribPointer(0, 3, VertexAttribPointerType.Float, false, Vector32.SizeInBytes, 0);
        AppBootstrap.GetDeviceService().GlEnableVertexAttribArray(0);

        // Colors
        AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, RotationHandle);
        AppBootstrap.GetDeviceService().GlBufferData(BufferTarget.ArrayBuffer, new IntPtr(colors.Length * Vector32.SizeInBytes), colors, BufferUsageHint.StaticDraw);
        AppBootstrap.GetDeviceService().GlVertexAttribPointer(1, 3, VertexAttribPointerType.Float, false, Vector32.SizeInBytes, 0);
        AppBootstrap.GetDeviceService().GlEnableVertexAttribArray(1);

        // The vertex array is unbound before the array buffer, so the attribute setup recorded in
        // LayoutHandle stays as configured.
        AppBootstrap.GetDeviceService().GlBindVertexArray(0);
        AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, 0);
    }
    protected override void UpdateBuffers()
    {
        // Vertices
        AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, BoundsHandle);
        // BufferData re-specifies the buffer each time, so a grown array gets a matching buffer
        // without touching the attribute pointers.
        AppBootstrap.GetDeviceService().GlBufferData(BufferTarget.ArrayBuffer, new IntPtr(vertices.Length * Vector32.SizeInBytes), vertices, BufferUsageHint.StreamDraw);

        // Colors
        AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, RotationHandle);
        AppBootstrap.GetDeviceService().GlBufferData(BufferTarget.ArrayBuffer, new IntPtr(colors.Length * Vector32.SizeInBytes), colors, BufferUsageHint.StaticDraw);

        AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, 0);
    }
    public void DrawTransformed(Matrix42 a, float d)
    {
        if (!TryUpdate()) return;
        // ApplyWidth is applied with the matrix and value before binding, and ResetProgram runs
        // after the draw to undo it.
        ServiceLocator.GetProfileManager().ApplyWidth(a, d);
        AppBootstrap.GetDeviceService().GlBindVertexArray(LayoutHandle); //forcing rebinding vao, in case another gfx2d object has used a diferente vao
        // Triangles consume vertices in groups of three from index 0, so ItemCount should be a
        // multiple of three; any leftover vertices draw nothing.
        AppBootstrap.GetDeviceService().GlDrawArrays(PrimitiveType.Triangles, 0, ItemCount);
        AppBootstrap.GetDeviceService().GlBindVertexArray(0);
        ServiceLocator.GetProfileManager().ResetProgram();
    }
}
