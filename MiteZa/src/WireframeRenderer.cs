/*
 * Builds line-segment meshes (closed contours, dimension lines, arcs, a unit cube and a unit
 * square) as parallel position, direction and color arrays, puts them in three GL buffers under
 * one vertex array, and draws them as triangles. The Build methods only fill the CPU-side arrays
 * and set ItemCount. ResetState creates the GL objects and UpdateBuffers refills them. Each
 * instance draw returns early unless TryUpdate succeeds. The static Draw helpers place one of the
 * main form's shared primitive meshes with a scale, orientation and translation matrix, pass it to
 * the layout manager through ApplyTool, draw it, then call ResetProgram.
 */
using System;
using System.Collections.Generic;

internal sealed class WireframeRenderer : RenderItem
{
    public WireframeRenderer(string name) : base(name, 3)
    {
    }

    /// <summary>
    /// Parallel arrays with six entries per segment, all the same length: endpoint positions, the
    /// segment's unit direction, and its color. All three stay null until a BuildEdgeMesh overload
    /// fills them.
    /// </summary>
    private Vector32[] vertices, normals, colors;

    /// <summary>
    /// Creates a fresh vertex array and three buffers from the current arrays. Attribute 0 gets
    /// positions from BoundsHandle, attribute 1 gets directions from RotationHandle, and attribute
    /// 2 gets colors from OutlineHandle. Each attribute has three floats per Vector32. If nothing
    /// has been built yet, it returns without touching GL.
    /// </summary>
    public override void ResetState() {
        if (vertices == null)
            return;

        GlApi gl = AppBootstrap.GetDeviceService();
        gl.GlGenVertexArrays(1, out LayoutHandle);
        gl.GlBindVertexArray(LayoutHandle);
        BoundsHandle = gl.GlGenBuffer();
        RotationHandle = gl.GlGenBuffer();
        OutlineHandle = gl.GlGenBuffer();
        gl.GlBindBuffer(BufferTarget.ArrayBuffer, BoundsHandle);
        gl.GlBufferData(BufferTarget.ArrayBuffer, vertices.Length * Vector32.SizeInBytes, vertices, BufferUsageHint.StaticDraw);
        gl.GlVertexAttribPointer(0, 3, VertexAttribPointerType.Float, false, Vector32.SizeInBytes, 0);
        gl.GlEnableVertexAttribArray(0);
        gl.GlBindBuffer(BufferTarget.ArrayBuffer, RotationHandle);
        gl.GlBufferData(BufferTarget.ArrayBuffer, normals.Length * Vector32.SizeInBytes, normals, BufferUsageHint.StaticDraw);
        gl.GlVertexAttribPointer(1, 3, VertexAttribPointerType.Float, true, Vector32.SizeInBytes, 0);
        gl.GlEnableVertexAttribArray(1);
        gl.GlBindBuffer(BufferTarget.ArrayBuffer, OutlineHandle);
        gl.GlBufferData(BufferTarget.ArrayBuffer, colors.Length * Vector32.SizeInBytes, colors, BufferUsageHint.StaticDraw);
        gl.GlVertexAttribPointer(2, 3, VertexAttribPointerType.Float, false, Vector32.SizeInBytes, 0);
        gl.GlEnableVertexAttribArray(2);
        // Unbinding the vertex array keeps later buffer or attribute calls elsewhere from changing
        // this layout.
        gl.GlBindVertexArray(0);
        gl.GlBindBuffer(BufferTarget.ArrayBuffer, 0);
    }

    /// <summary>
    /// Re-sends all three arrays into the buffers ResetState created, so those handles must already
    /// exist. Positions and directions use StreamDraw; colors stay StaticDraw.
    /// </summary>
    protected override void UpdateBuffers() {
        GlApi gl = AppBootstrap.GetDeviceService();
        gl.GlBindBuffer(BufferTarget.ArrayBuffer, BoundsHandle);
        gl.GlBufferData(BufferTarget.ArrayBuffer, vertices.Length * Vector32.SizeInBytes, vertices, BufferUsageHint.StreamDraw);
        gl.GlBindBuffer(BufferTarget.ArrayBuffer, RotationHandle);
        gl.GlBufferData(BufferTarget.ArrayBuffer, normals.Length * Vector32.SizeInBytes, normals, BufferUsageHint.StreamDraw);
        gl.GlBindBuffer(BufferTarget.ArrayBuffer, OutlineHandle);
        gl.GlBufferData(BufferTarget.ArrayBuffer, colors.Length * Vector32.SizeInBytes, colors, BufferUsageHint.StaticDraw);
        gl.GlBindBuffer(BufferTarget.ArrayBuffer, 0);
    }

    /// <summary>
    /// Draws with whatever program state the caller has already set; it does not call ApplyTool
    /// itself. The static helpers below rely on this.
    /// </summary>
    public void DrawWireframe() {
        if (!TryUpdate())
            return;

        GlApi gl = AppBootstrap.GetDeviceService();
        gl.GlBindVertexArray(LayoutHandle);
        gl.GlDrawArrays(PrimitiveType.Triangles, 0, ItemCount);
        gl.GlBindVertexArray(0);
    }

    /// <summary>
    /// Marks the item for picking, applies the tool from Mode and GetFlags, draws, and calls
    /// ResetProgram. ApplyTool must come before the draw and ResetProgram after it.
    /// </summary>
    public override void Reset() {
        ((IPickable)this).SetPick();
        ServiceLocator.GetLayoutManager().ApplyTool(Mode, GetFlags());
        DrawWireframe();
        ServiceLocator.GetLayoutManager().ResetProgram();
    }

    /// <summary>
    /// TryUpdate is checked before ApplyTool, so a failed update leaves no tool applied and needs
    /// no ResetProgram.
    /// </summary>
    public void DrawWireframe(Matrix42 transform, float width) {
        if (!TryUpdate())
            return;
        ServiceLocator.GetLayoutManager().ApplyTool(transform, width);

        GlApi gl = AppBootstrap.GetDeviceService();
        gl.GlBindVertexArray(LayoutHandle);
        gl.GlDrawArrays(PrimitiveType.Triangles, 0, ItemCount);
        gl.GlBindVertexArray(0);

        ServiceLocator.GetLayoutManager().ResetProgram();
    }

    public void DrawSegment(Vector32 position, float scaleX, float scaleY, Vector32 direction, float width) {
        if (!TryUpdate())
            return;

        // Scale is applied first, then the shape is turned from Up towards direction, then moved
        // to position.
        Matrix42 transform = Matrix42.CreateScale(scaleX, scaleY, 1.0f) * Matrix42.CreateOrientation(Vector32.Up, direction, Vector32.Zero) * Matrix42.CreateTranslation(position);
        ServiceLocator.GetLayoutManager().ApplyTool(transform, width);

        GlApi gl = AppBootstrap.GetDeviceService();
        gl.GlBindVertexArray(LayoutHandle);
        gl.GlDrawArrays(PrimitiveType.Triangles, 0, ItemCount);
        gl.GlBindVertexArray(0);

        ServiceLocator.GetLayoutManager().ResetProgram();
    }

    /// <summary>
    /// Reads points as start/end pairs, so a trailing odd point is dropped. For example, 5 points
    /// give 2 segments and 12 vertices. Each segment becomes two triangles, start-end-end and
    /// start-end-start. By position alone these have no area, and all six vertices carry the
    /// segment's unit direction.
    /// </summary>
    public void BuildEdgeMesh(Vector32[] points, Vector32[] edgeColors) {
        int i, iQuadCount = points.Length / 2;
        vertices = new Vector32[iQuadCount * 6];
        normals = new Vector32[iQuadCount * 6];

        for (i = 0; i < iQuadCount; i++) {
            Vector32 start = points[2 * i], end = points[2 * i + 1];
            Vector32 diff = (end - start).Normalized();

            vertices[i * 6] = start;
            vertices[i * 6 + 1] = end;
            vertices[i * 6 + 2] = end;
            vertices[i * 6 + 3] = start;
            vertices[i * 6 + 4] = end;
            vertices[i * 6 + 5] = start;
            for (int j = 0; j < 6; j++)
                normals[i * 6 + j] = diff;
        }

        // Colors start as zero vectors, which is what null edgeColors leaves. Segments past
        // edgeColors.Length also keep zero. edgeColors must not be longer than the segment count,
        // or the writes run past the array.
        colors = new Vector32[iQuadCount * 6];
        if (edgeColors != null) {
            for (i = 0; i < edgeColors.Length; i++) {
                Vector32 color = edgeColors[i];
                colors[i * 6] = color;
                colors[i * 6 + 1] = color;
                colors[i * 6 + 2] = color;
                colors[i * 6 + 3] = color;
                colors[i * 6 + 4] = color;
                colors[i * 6 + 5] = color;
            }
        }
        // The draw count is the number of vertices, six per segment, not the number of segments.
        ItemCount = vertices.Length;
    }

    /// <summary>
    /// Turns a point list into a closed loop of segments at height item.Level, each passed through
    /// transform and given one color. A null or empty item returns early and keeps the previous
    /// mesh.
    /// </summary>
    public void BuildEdgeMesh(ChildItem item, Matrix42 transform, Vector32 color) {
        if (item == null || item.Points.Length == 0)
            return;

        int i, j, max;
        max = item.Points.Length;
        Vector32[] points = new Vector32[2 * max];
        Vector32[] edgeColors = new Vector32[max];

        i = 0;
        j = 0;
        for (int iIndex0 = 0; iIndex0 < item.Points.Length; iIndex0++) {
            // The modulo wraps the last point back to the first. With 3 points the segments are
            // 0-1, 1-2 and 2-0, and a single point gives one segment from itself to itself.
            int iIndex1 = (iIndex0 + 1) % item.Points.Length;

            points[i].VectorX = item.Points[iIndex0].VectorX;
            points[i].VectorY = item.Points[iIndex0].VectorY;
            // The contour's level becomes the Z component before the transform is applied,
            // placing the flat contour at its height.
            points[i].Z = item.Level;
            points[i] = Vector32.Transform(points[i], transform);

            points[i + 1].VectorX = item.Points[iIndex1].VectorX;
            points[i + 1].VectorY = item.Points[iIndex1].VectorY;
            points[i + 1].Z = item.Level;
            points[i + 1] = Vector32.Transform(points[i + 1], transform);

            edgeColors[j] = color;

            i += 2;
            j++;
        }
        BuildEdgeMesh(points, edgeColors);
    }

    /// <summary>
    /// Each line becomes one segment, and its color goes through SkiaHelpers.ToHsv. A null or empty
    /// list keeps the previous mesh.
    /// </summary>
    public void BuildEdgeMesh(System.Collections.Generic.List<DimensionLine> lines) {
        if (lines == null || lines.Count == 0)
            return;

        int j;
        Vector32[] points = new Vector32[2 * lines.Count];
        Vector32[] edgeColors = new Vector32[lines.Count];

        j = 0;
        int k = 0;
        foreach (var i in lines) {
            points[j] = i.Start;
            points[j + 1] = i.End;
            edgeColors[k] = SkiaHelpers.ToHsv(i.Color);

            j += 2;
            k++;
        }
        BuildEdgeMesh(points, edgeColors);
    }

    /// <summary>
    /// Builds a unit-radius arc in the XY plane from angle 0 up to angle radians, in equal steps.
    /// For example, angle π/2 with 4 segments steps by π/8 and ends at (0, 1, 0). Zero segments
    /// leaves an empty mesh. Shared endpoints are computed twice, once for each neighboring
    /// segment.
    /// </summary>
    public void BuildCircle(double angle, int segments) {
        Vector32[] points = new Vector32[segments * 2];
        double da = angle / segments;
        for (int i = 0; i < segments; i++) {
            float xa = (float)Math.Cos(da * i);
            float ya = (float)Math.Sin(da * i);
            float xb = (float)Math.Cos(da * (i + 1));
            float yb = (float)Math.Sin(da * (i + 1));

            points[i * 2] = new Vector32(xa, ya, 0);
            points[i * 2 + 1] = new Vector32(xb, yb, 0);
        }
        BuildEdgeMesh(points, null);
    }

    /// <summary>
    /// Lists the 12 edges of a unit cube centered on the origin as pairs. The first 8 points form
    /// the z = -0.5 face, the next 8 form the z = +0.5 face, and the last 8 are the four edges
    /// joining them.
    /// </summary>
    public void BuildCube() {
        Vector32[] a = new Vector32[24];

        a[0] = new Vector32(-0.5f, -0.5f, -0.5f);
        a[1] = new Vector32(0.5f, -0.5f, -0.5f);
        a[2] = new Vector32(0.5f, -0.5f, -0.5f);
        a[3] = new Vector32(0.5f, 0.5f, -0.5f);
        a[4] = new Vector32(0.5f, 0.5f, -0.5f);
        a[5] = new Vector32(-0.5f, 0.5f, -0.5f);
        a[6] = new Vector32(-0.5f, 0.5f, -0.5f);
        a[7] = new Vector32(-0.5f, -0.5f, -0.5f);

        a[8] = new Vector32(-0.5f, -0.5f, 0.5f);
        a[9] = new Vector32(0.5f, -0.5f, 0.5f);
        a[10] = new Vector32(0.5f, -0.5f, 0.5f);
        a[11] = new Vector32(0.5f, 0.5f, 0.5f);
        a[12] = new Vector32(0.5f, 0.5f, 0.5f);
        a[13] = new Vector32(-0.5f, 0.5f, 0.5f);
        a[14] = new Vector32(-0.5f, 0.5f, 0.5f);
        a[15] = new Vector32(-0.5f, -0.5f, 0.5f);

        a[16] = new Vector32(-0.5f, -0.5f, 0.5f);
        a[17] = new Vector32(-0.5f, -0.5f, -0.5f);
        a[18] = new Vector32(0.5f, -0.5f, 0.5f);
        a[19] = new Vector32(0.5f, -0.5f, -0.5f);
        a[20] = new Vector32(0.5f, 0.5f, 0.5f);
        a[21] = new Vector32(0.5f, 0.5f, -0.5f);
        a[22] = new Vector32(-0.5f, 0.5f, 0.5f);
        a[23] = new Vector32(-0.5f, 0.5f, -0.5f);

        BuildEdgeMesh(a, null);
    }

    /// <summary>
    /// Lists the 4 edges of a unit square centered on the origin in the z = 0 plane.
    /// </summary>
    public void BuildSquare() {
        Vector32[] a = new Vector32[8];

        a[0] = new Vector32(-0.5f, -0.5f, 0.0f);
        a[1] = new Vector32(0.5f, -0.5f, 0.0f);
        a[2] = new Vector32(0.5f, -0.5f, 0.0f);
        a[3] = new Vector32(0.5f, 0.5f, 0.0f);
        a[4] = new Vector32(0.5f, 0.5f, 0.0f);
        a[5] = new Vector32(-0.5f, 0.5f, 0.0f);
        a[6] = new Vector32(-0.5f, 0.5f, 0.0f);
        a[7] = new Vector32(-0.5f, -0.5f, 0.0f);
        BuildEdgeMesh(a, null);
    }

    /// <summary>
    /// Lines shorter than 0.001 are skipped before v is normalized. Otherwise the shared edge mesh
    /// is scaled along X by the length, turned from UnitZ towards v and moved to start. For
    /// example, start (0,0,0) and end (3,4,0) give a scale of 5.
    /// </summary>
    public static void DrawLine(Vector32 start, Vector32 end, ColorValue color, float width) {
        Vector32 v = end - start;
        if (v.Length() < 0.001f)  return;

        Matrix42 wtt = Matrix42.CreateScale(v.Length(), 1, 1.0f) * Matrix42.CreateOrientation(Vector32.UnitZ, v.Normalized(), Vector32.Zero) * Matrix42.CreateTranslation(start);
        ServiceLocator.GetLayoutManager().ApplyTool(wtt, color, width);

        AppBootstrap.GetMainForm().Primitives.edgeMesh.DrawWireframe();
        ServiceLocator.GetLayoutManager().ResetProgram();
    }

    /// <summary>
    /// Uses the shared quarterArc mesh, scaled evenly by size in X and Y and turned from Up towards
    /// direction.
    /// </summary>
    public static void DrawMarker(Vector32 position, Vector32 direction, float size, ColorValue color, float width) {
        Matrix42 wtt = Matrix42.CreateScale(size, size, 1.0f) * Matrix42.CreateOrientation(Vector32.Up, direction, Vector32.Zero) * Matrix42.CreateTranslation(position);
        ServiceLocator.GetLayoutManager().ApplyTool(wtt, color, width);

        AppBootstrap.GetMainForm().Primitives.quarterArc.DrawWireframe();
        ServiceLocator.GetLayoutManager().ResetProgram();
    }

    /// <summary>
    /// Same placement as DrawMarker, but draws the shared fullCircle mesh.
    /// </summary>
    public static void DrawRing(Vector32 position, Vector32 direction, float size, ColorValue color, float width) {
        Matrix42 wtt = Matrix42.CreateScale(size, size, 1.0f) * Matrix42.CreateOrientation(Vector32.Up, direction, Vector32.Zero) * Matrix42.CreateTranslation(position);
        ServiceLocator.GetLayoutManager().ApplyTool(wtt, color, width);

        AppBootstrap.GetMainForm().Primitives.fullCircle.DrawWireframe();
        ServiceLocator.GetLayoutManager().ResetProgram();
    }

    /// <summary>
    /// Unlike DrawLine, this has no minimum-length check, and it uses the ApplyTool overload that
    /// takes a packed color and no width.
    /// </summary>
    public static void DrawLineColored(Vector32 start, Vector32 end, uint color) {
        Vector32 v = end - start;

        Matrix42 wtt = Matrix42.CreateScale(v.Length(), 1, 1.0f) * Matrix42.CreateOrientation(Vector32.UnitZ, v.Normalized(), Vector32.Zero) * Matrix42.CreateTranslation(start);
        ServiceLocator.GetLayoutManager().ApplyTool(wtt, color);

        AppBootstrap.GetMainForm().Primitives.edgeMesh.DrawWireframe();
        ServiceLocator.GetLayoutManager().ResetProgram();
    }

    /// <summary>
    /// Draws the shared fullCircle mesh with the packed-color ApplyTool overload; width is not
    /// passed on.
    /// </summary>
    public static void DrawMarkerColored(Vector32 position, Vector32 direction, float size, uint color, float width) {
        Matrix42 wtt = Matrix42.CreateScale(size, size, 1.0f) * Matrix42.CreateOrientation(Vector32.Up, direction, Vector32.Zero) * Matrix42.CreateTranslation(position);
        ServiceLocator.GetLayoutManager().ApplyTool(wtt, color);

        AppBootstrap.GetMainForm().Primitives.fullCircle.DrawWireframe();
        ServiceLocator.GetLayoutManager().ResetProgram();
    }

    /// <summary>
    /// No orientation is applied: the shared cube is scaled per axis and then moved to position.
    /// </summary>
    public static void DrawOriented(Vector32 scale, Vector32 position, ColorValue color, float width) {
        Matrix42 w = Matrix42.CreateScale(scale) * Matrix42.CreateTranslation(position);
        ServiceLocator.GetLayoutManager().ApplyTool(w, color, width);

        AppBootstrap.GetMainForm().Primitives.cube.DrawWireframe();
        ServiceLocator.GetLayoutManager().ResetProgram();
    }

    /// <summary>
    /// The shared square is scaled in X and Y only, and then moved to position.
    /// </summary>
    public static void DrawRectangle(Vector2 size, Vector32 position, ColorValue color, float width) {
        Matrix42 w = Matrix42.CreateScale(size.VectorX, size.VectorY, 1.0f) * Matrix42.CreateTranslation(position);
        ServiceLocator.GetLayoutManager().ApplyTool(w, color, width);

        AppBootstrap.GetMainForm().Primitives.square.DrawWireframe();
        ServiceLocator.GetLayoutManager().ResetProgram();
    }

}
