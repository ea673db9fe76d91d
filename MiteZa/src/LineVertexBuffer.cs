/*
 * Collects colored line segments in two parallel vertex arrays and uploads them as GPU buffers
 * that are drawn as GL lines. Each segment adds two vertices with the same color to positions and
 * colors, ItemCount counts the vertices, and each add marks the buffer for update. ResetState
 * creates the vertex array and its two buffers, UpdateBuffers re-uploads the arrays, and DrawLines
 * draws only after TryUpdate succeeds.
 */
using System;
using System.Collections.Generic;

using SkiaSharp;

sealed class LineVertexBuffer : RenderItem
{
    /// <summary>
    /// positions and colors stay the same length and index-aligned, so entry k of each describes
    /// vertex k.
    /// </summary>
    Vector32[] positions;
    Vector32[] colors;

    public LineVertexBuffer(int capacity, string name) : base(name, 2)
    {
        // CurrentVersion holds the vertex capacity, two per requested segment, and grows together
        // with the arrays.
        CurrentVersion = capacity * 2;
        positions = new Vector32[CurrentVersion];
        colors = new Vector32[CurrentVersion];
    }

    public void Clear()
    {
        // Resets the count and zeroes every slot, but keeps the arrays at their current length.
        ItemCount = 0;
        for (int i = 0; i < positions.Length; i++)
        {
            positions[i] = Vector32.Zero;
            colors[i] = Vector32.Zero;
        }
    }

    public void AddSegment(DimensionLine line)
    {
        // Reserves room for one segment, meaning two vertices, before writing.
        EnsureCapacity(1);
        colors[ItemCount] = SkiaHelpers.ToHsv(line.Color);
        positions[ItemCount] = line.Start;
        ItemCount++;
        colors[ItemCount] = SkiaHelpers.ToHsv(line.Color);
        positions[ItemCount] = line.End;
        ItemCount++;
        RequestUpdate();
    }

    public void AddSegment(Vector32 start, Vector32 end, SKColor color)
    {
        EnsureCapacity(1);
        colors[ItemCount] = SkiaHelpers.ToHsv(color);
        positions[ItemCount] = start;
        ItemCount++;
        colors[ItemCount] = SkiaHelpers.ToHsv(color);
        positions[ItemCount] = end;
        ItemCount++;
        RequestUpdate();
    }

    public void AddSegment(Vector32 start, Vector32 end)
    {
        EnsureCapacity(1);
        // Without an explicit color the segment is drawn blue.
        colors[ItemCount] = SkiaHelpers.ToHsv(SKColors.Blue);
        positions[ItemCount] = start;
        ItemCount++;
        colors[ItemCount] = SkiaHelpers.ToHsv(SKColors.Blue);
        positions[ItemCount] = end;
        ItemCount++;
        RequestUpdate();
    }

    public void AddSegments(List<DimensionLine> lines)
    {
        EnsureCapacity(lines.Count);
        foreach (DimensionLine line in lines)
        {
            colors[ItemCount] = SkiaHelpers.ToHsv(line.Color);
            positions[ItemCount] = line.Start;
            ItemCount++;
            colors[ItemCount] = SkiaHelpers.ToHsv(line.Color);
            positions[ItemCount] = line.End;
            ItemCount++;
        }
        RequestUpdate();
    }

    public void AddPolygon(Vector2[] points, float z, SKColor color)
    {
        // Outlines a closed polygon at height z: point i connects to point (i+1) % n, so the last
        // point links back to the first; a triangle gives 3 segments and 6 vertices.
        EnsureCapacity(points.Length);
        for (int i = 0; i < points.Length; i++)
        {
            int next = (i + 1) % points.Length;
            colors[ItemCount] = SkiaHelpers.ToHsv(color);
            positions[ItemCount].VectorX = points[i].VectorX;
            positions[ItemCount].VectorY = points[i].VectorY;
            positions[ItemCount].Z = z;
            ItemCount++;
            colors[ItemCount] = SkiaHelpers.ToHsv(color);
            positions[ItemCount].VectorX = points[next].VectorX;
            positions[ItemCount].VectorY = points[next].VectorY;
            positions[ItemCount].Z = z;
            ItemCount++;
        }
        RequestUpdate();
    }

    private void EnsureCapacity(int segmentCount)
    {
        // Grows to exactly the number of vertices needed, copying the old contents; e.g. ItemCount
        // 6 with length 8 and 2 new segments needs 10, so both arrays become length 10.
        int required = segmentCount * 2 + ItemCount;
        if (required <= positions.Length)
            return;

        CurrentVersion = required;
        // ItemCount is saved and restored around the reallocation.
        int itemCount = ItemCount;
        Vector32[] newPositions = new Vector32[CurrentVersion];
        Array.Copy(positions, newPositions, positions.Length);
        positions = newPositions;
        Vector32[] newColors = new Vector32[CurrentVersion];
        Array.Copy(colors, newColors, colors.Length);
        colors = newColors;
        ItemCount = itemCount;
        RequestUpdate();
    }

    /// <summary>
    /// Builds the vertex array: attribute 0 reads three floats of position per vertex and attribute
    /// 1 three floats of color, each from its own buffer. The full arrays are uploaded, not just
    /// ItemCount vertices, and AppliedVersion records the capacity that was uploaded.
    /// </summary>
    public override void ResetState()
    {
        AppBootstrap.GetDeviceService().GlGenVertexArrays(1, out LayoutHandle);
        AppBootstrap.GetDeviceService().GlBindVertexArray(LayoutHandle);
        BoundsHandle = AppBootstrap.GetDeviceService().GlGenBuffer();
        RotationHandle = AppBootstrap.GetDeviceService().GlGenBuffer();
        AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, BoundsHandle);
        AppBootstrap.GetDeviceService().GlBufferData<Vector32>(BufferTarget.ArrayBuffer, new IntPtr(positions.Length * Vector32.SizeInBytes), positions, BufferUsageHint.StreamDraw);
        AppBootstrap.GetDeviceService().GlVertexAttribPointer(0, 3, VertexAttribPointerType.Float, false, Vector32.SizeInBytes, 0);
        AppBootstrap.GetDeviceService().GlEnableVertexAttribArray(0);
        AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, RotationHandle);
        AppBootstrap.GetDeviceService().GlBufferData<Vector32>(BufferTarget.ArrayBuffer, new IntPtr(colors.Length * Vector32.SizeInBytes), colors, BufferUsageHint.StaticDraw);
        AppBootstrap.GetDeviceService().GlVertexAttribPointer(1, 3, VertexAttribPointerType.Float, false, Vector32.SizeInBytes, 0);
        AppBootstrap.GetDeviceService().GlEnableVertexAttribArray(1);
        AppBootstrap.GetDeviceService().GlBindVertexArray(0);
        AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, 0);
        AppliedVersion = CurrentVersion;
    }

    /// <summary>
    /// Re-uploads both whole arrays into the existing buffers without creating new handles.
    /// </summary>
    protected override void UpdateBuffers()
    {
        AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, BoundsHandle);
        AppBootstrap.GetDeviceService().GlBufferData<Vector32>(BufferTarget.ArrayBuffer, new IntPtr(positions.Length * Vector32.SizeInBytes), positions, BufferUsageHint.StaticDraw);
        AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, RotationHandle);
        AppBootstrap.GetDeviceService().GlBufferData<Vector32>(BufferTarget.ArrayBuffer, new IntPtr(colors.Length * Vector32.SizeInBytes), colors, BufferUsageHint.StaticDraw);
        AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, 0);
    }

    public void DrawLines(Matrix42 transform, ColorValue color, float height)
    {
        // Nothing is drawn until TryUpdate succeeds.
        if (!TryUpdate())
            return;

        ServiceLocator.GetToolManager().ShowAtHeight(transform, height);
        AppBootstrap.GetDeviceService().GlBindVertexArray(LayoutHandle);
        // GL_LINES pairs vertices 0-1, 2-3 and so on, which matches the two vertices every add
        // writes per segment.
        AppBootstrap.GetDeviceService().GlDrawArrays(PrimitiveType.Lines, 0, ItemCount);
        AppBootstrap.GetDeviceService().GlBindVertexArray(0);
        ServiceLocator.GetToolManager().ResetProgram();
    }
}
