/*
 * Holds a flat array of line endpoints, two consecutive entries per segment, and uploads it to one
 * GPU buffer bound to attribute 0. The SetPoints overloads turn closed polylines, dimension lines,
 * layered polygon outlines or point pairs into that pair list. All of them end in the array
 * overload, which sets ItemCount. Draw and DrawSegment pass through TryUpdate, then draw ItemCount
 * vertices as lines. DrawLineBetween instead reuses the scene's axisLine with a matrix that maps
 * the X axis onto a segment.
 */
using System;
using System.Collections.Generic;
using System.Linq;

// slice osd objects

internal sealed class LineMesh : RenderItem
{
    public LineMesh(string name) : base(name, 2)
    {
    }

    /// <summary>
    /// Stays null until a SetPoints call; ResetState and UpdateBuffers return early while it is
    /// null.
    /// </summary>
    private Vector32[] points;

    /// <summary>
    /// line count
    /// </summary>
    public int LineCount()
    {
        // Integer division, so an odd vertex count drops the unpaired last vertex.
        return (ItemCount / 2);
    }

    public override void ResetState()
    {
        // Generate VBO's
        if (points == null) return;
        // Reaching here means points exist; calling ResetState before any SetPoints leaves the
        // vertex array and buffers uncreated.
        AppBootstrap.GetDeviceService().GlGenVertexArrays(1, out LayoutHandle);
        AppBootstrap.GetDeviceService().GlBindVertexArray(LayoutHandle);
        BoundsHandle = AppBootstrap.GetDeviceService().GlGenBuffer();
        RotationHandle = AppBootstrap.GetDeviceService().GlGenBuffer();
        AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, BoundsHandle);
        AppBootstrap.GetDeviceService().GlBufferData(BufferTarget.ArrayBuffer, new IntPtr(points.Length * Vector32.SizeInBytes), points, BufferUsageHint.StaticDraw);
        AppBootstrap.GetDeviceService().GlVertexAttribPointer(0, 3, VertexAttribPointerType.Float, false, Vector32.SizeInBytes, 0);
        AppBootstrap.GetDeviceService().GlEnableVertexAttribArray(0);

        AppBootstrap.GetDeviceService().GlBindVertexArray(0);
        AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, 0);
    }

    protected override void UpdateBuffers()
    {

        if (points == null) return;

        AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, BoundsHandle);
        AppBootstrap.GetDeviceService().GlBufferData(BufferTarget.ArrayBuffer, new IntPtr(points.Length * Vector32.SizeInBytes), points, BufferUsageHint.StaticDraw);
        AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, 0);
    }

    /// <summary>
    /// draw
    /// </summary>
    public void Draw()
    {
        if (!TryUpdate()) return;
        AppBootstrap.GetDeviceService().GlBindVertexArray(LayoutHandle);
        AppBootstrap.GetDeviceService().GlDrawArrays(PrimitiveType.Lines, 0, ItemCount);
        AppBootstrap.GetDeviceService().GlBindVertexArray(0);
    }

    public void DrawSegment(Matrix42 a, ColorValue d)
    {
        if (!TryUpdate()) return;
        // The camera manager's style is applied with the given matrix and color for this draw
        // only, and ResetProgram restores it afterwards.
        ServiceLocator.GetCameraManager().ApplyOutsideTableStyle(a, d, false);
        AppBootstrap.GetDeviceService().GlBindVertexArray(LayoutHandle);
        AppBootstrap.GetDeviceService().GlDrawArrays(PrimitiveType.Lines, 0, ItemCount);
        AppBootstrap.GetDeviceService().GlBindVertexArray(0);
        ServiceLocator.GetCameraManager().ResetProgram();
    }

    /// <summary>
    /// set vertex values
    /// </summary>
    /// <param name="a"></param>
    public void SetPoints(Vector32[] a)
    {
        // Stores the caller's array reference, so later changes to that array show up in the next
        // upload.
        points = a;
        ItemCount = a.Length;
    }

    public void SetPoints(List<List<Vector32>> a)
    {
        // Null or empty input returns without touching the current points.
        if (a == null || a.Count == 0) return;

        // Each closed polyline of n points yields n segments; a triangle p0,p1,p2 gives p0-p1,
        // p1-p2, p2-p0, which is six vertices.
        var tris = new Vector32[a.Sum(x => x.Count) * 2];
        int counter = 0;
        int counter2;
        foreach (var lt in a)
        {
            for (counter2 = 0; counter2 < lt.Count; counter2++)
            {
                // The last point pairs back with index 0; a one-point polyline yields a
                // zero-length segment.
                int loopb = counter2 == lt.Count - 1 ? 0 : counter2 + 1;
                tris[counter] = lt[counter2];
                tris[counter + 1] = lt[loopb];
                counter += 2;
            }
        }
        SetPoints(tris);
    }
    public void SetPoints(List<DimensionLine> a)
    {
        if (a == null || a.Count == 0) return;

        // Each dimension line contributes its Start and End as one segment.
        var vertList = new Vector32[2 * a.Count];
        int i = 0;
        foreach (var e in a)
        {
            vertList[i] = e.Start;
            vertList[i + 1] = e.End;
            i += 2;
        }
        SetPoints(vertList);
    }
    public void SetPoints(SortedDictionary<float, List<Vector2[]>> a, int d)
    {
        int loopa;
        // d only sizes the list up front; the real count comes from the outlines. Each vertex
        // combines a 2D point with its entry's float key, and keys come out in ascending order.
        List<Vector32> vs = new(d * 2);
        int counter = 0;
        foreach (var v in a)
        {
            foreach (var lt in v.Value)
            {
                for (loopa = 0; loopa < lt.Length; loopa++)
                {
                    // The modulo closes each outline; for length 4, index 3 pairs with 0.
                    int loopb = (loopa + 1) % lt.Length;
                    vs.Add(new Vector32(lt[loopa], v.Key));
                    vs.Add(new Vector32(lt[loopb], v.Key));
                    counter += 1;
                }
            }
        }
        SetPoints(vs.ToArray());
    }

    public void SetPoints(List<PointPair3> a)
    {
        List<Vector32> vs = new();
        int counter = 0;
        foreach (var lt in a)
        {
            // Each pair becomes one segment in input order; unlike the other overloads, null input
            // is not checked.
            vs.Add(lt.first);
            vs.Add(lt.second);
            counter += 1;
        }
        SetPoints(vs.ToArray());
    }

    /// <summary>
    /// Draws a line from a to d with color o
    /// </summary>
    public static void DrawLineBetween(Vector32 a, Vector32 d, ColorValue o)
    {
        var dif = d - a;
        // The scale stretches X to the segment length, the rotation turns UnitX onto the
        // direction, and the translation moves the start to a. For example, a=(0,0,0), d=(0,3,0)
        // gives length 3 along Y.
        var BindMat = Matrix42.CreateScale(dif.Length(), 1, 1) * Matrix42.CreateRotation(Vector32.UnitX, dif.Normalized(), Vector32.Zero) * Matrix42.CreateTranslation(a);
        ServiceLocator.GetCameraManager().ApplyOutsideTableStyle(BindMat, o, false);
        AppBootstrap.GetMainForm().Scene.axisLine.Draw();
        ServiceLocator.GetCameraManager().ResetProgram();
    }
}
