
/// <summary>
/// Builds a UV sphere of radius 0.5 from Slices azimuth segments and Slices polar bands, then draws
/// it or packs it into shared arrays. Build fills Vertices2 as a flat triangle list and computes
/// normals; the constructor then calls BuildAdjacency. DrawFilled and DrawFilledWithFlags reset
/// state if a rebuild is pending, then set position, size, colour and flags through the undo
/// manager. They draw every vertex as triangles, unbind the vertex array and reset the shader
/// program. WriteVertices copies Faces and the Adjacency points into caller-owned arrays at running
/// offsets, scaling and translating the points.
/// </summary>
internal sealed class SphereMesh : RenderableMesh
{
    public int Slices = 9;

    public SphereMesh(int slices)
        : base(StringPool.GetString(313657452))
    {
        Slices = slices;
        Build();
        BuildAdjacency();
    }

    public override void Build()
    {
        int triangle = 0;
        float radius = 0.5f;
        // Azimuth covers a full turn and polar covers half a turn, from pole to pole.
        double azimuthStep = Math.PI * 2.0 / Slices;
        double polarStep = Math.PI / Slices;
        // Each azimuth segment has one triangle in the top band, one in the bottom band and two in
        // each of the Slices - 2 middle bands, so 2·Slices - 2 triangles. With 9 slices that is 9
        // × 16 = 144 triangles, or 432 vertices.
        Vertices2 = new Vector32[Slices * (Slices * 2 - 2) * 3];
        triangle = 0;
        // The same fixed offset is added to every azimuth.
        double azimuthOffset = 0.11729999631643295;
        for (int i = 0; i < Slices; i++)
        {
            // The modulo wraps the last segment back to the first, which closes the sphere.
            int nextSlice = (i + 1) % Slices;
            for (int j = 0; j < Slices; j++)
            {
                int nextRing = j + 1;
                double azimuth = i * azimuthStep + azimuthOffset;
                double nextAzimuth = nextSlice * azimuthStep + azimuthOffset;
                double polar = j * polarStep;
                double nextPolar = nextRing * polarStep;
                // At polar 0 every azimuth gives the same pole point, so the top band needs only
                // one triangle per segment.
                if (j == 0)
                {
                    Vector32 top = MathUtil.FromSpherical(radius, azimuth, polar);
                    Vector32 lowerLeft = MathUtil.FromSpherical(radius, azimuth, nextPolar);
                    Vector32 lowerRight = MathUtil.FromSpherical(radius, nextAzimuth, nextPolar);
                    Vertices2[triangle * 3] = top;
                    Vertices2[triangle * 3 + 1] = lowerLeft;
                    Vertices2[triangle * 3 + 2] = lowerRight;
                    triangle++;
                }
                else if (j == Slices - 1)
                {
                    Vector32 upperLeft = MathUtil.FromSpherical(radius, azimuth, polar);
                    Vector32 upperRight = MathUtil.FromSpherical(radius, nextAzimuth, polar);
                    Vector32 bottom = MathUtil.FromSpherical(radius, azimuth, nextPolar);
                    Vertices2[triangle * 3] = upperRight;
                    Vertices2[triangle * 3 + 1] = upperLeft;
                    Vertices2[triangle * 3 + 2] = bottom;
                    triangle++;
                }
                else
                {
                    Vector32 upperLeft = MathUtil.FromSpherical(radius, azimuth, polar);
                    Vector32 upperRight = MathUtil.FromSpherical(radius, nextAzimuth, polar);
                    Vector32 lowerLeft = MathUtil.FromSpherical(radius, azimuth, nextPolar);
                    Vector32 lowerRight = MathUtil.FromSpherical(radius, nextAzimuth, nextPolar);
                    Vertices2[triangle * 3] = upperLeft;
                    Vertices2[triangle * 3 + 1] = lowerLeft;
                    Vertices2[triangle * 3 + 2] = upperRight;
                    triangle++;
                    Vertices2[triangle * 3] = upperRight;
                    Vertices2[triangle * 3 + 1] = lowerLeft;
                    Vertices2[triangle * 3 + 2] = lowerRight;
                    triangle++;
                }
            }
        }
        ComputeNormals();
    }

    public void DrawFilled(Vector32 position, float size, SkiaSharp.SKColor color)
    {
        if (NeedsRebuild)
        {
            ResetState();
        }
        // The flags argument is 0 here; otherwise this matches DrawFilledWithFlags.
        ServiceLocator.GetUndoManager().ExecuteExposureStep(position, size, SkiaHelpers.ToHsla(color), 0u);
        AppBootstrap.GetDeviceService().GlBindVertexArray(BufferId);
        AppBootstrap.GetDeviceService().GlDrawArrays(PrimitiveType.Triangles, 0, GetVertexCount());
        AppBootstrap.GetDeviceService().GlBindVertexArray(0);
        ServiceLocator.GetSlicerManager().ResetProgram();
    }

    public void DrawFilledWithFlags(Vector32 position, float size, SkiaSharp.SKColor color, uint flags)
    {
        if (NeedsRebuild)
        {
            ResetState();
        }
        ServiceLocator.GetUndoManager().ExecuteExposureStep(position, size, SkiaHelpers.ToHsla(color), flags);
        AppBootstrap.GetDeviceService().GlBindVertexArray(BufferId);
        AppBootstrap.GetDeviceService().GlDrawArrays(PrimitiveType.Triangles, 0, GetVertexCount());
        AppBootstrap.GetDeviceService().GlBindVertexArray(0);
        ServiceLocator.GetSlicerManager().ResetProgram();
    }

    /// <summary>
    /// Callers must size both arrays for every mesh they pack. Because the offsets are passed by
    /// ref, calling this once per mesh packs the meshes one after another.
    /// </summary>
    public void WriteVertices(Triangle[] triangles, Vector32[] vertices, ref int vertexOffset, ref int triangleOffset, ref Vector32 center, float scale)
    {
        // Neighbour indices are relative to this mesh, so they are shifted by the index of its
        // first packed triangle.
        int firstTriangle = triangleOffset;
        for (int i = 0; i < Faces.Length; i++)
        {
            // Face indices are shifted by vertexOffset before the second loop advances it, so they
            // point at the slots this call's vertices will fill.
            triangles[triangleOffset].Vertices.First = Faces[i].Vertices.First + vertexOffset;
            triangles[triangleOffset].Vertices.Second = Faces[i].Vertices.Second + vertexOffset;
            triangles[triangleOffset].Vertices.Third = Faces[i].Vertices.Third + vertexOffset;
            triangles[triangleOffset].Neighbors.First = Faces[i].Neighbors.First + firstTriangle;
            triangles[triangleOffset].Neighbors.Second = Faces[i].Neighbors.Second + firstTriangle;
            triangles[triangleOffset].Neighbors.Third = Faces[i].Neighbors.Third + firstTriangle;
            triangles[triangleOffset].Normal.VectorX = Faces[i].Normal.VectorX;
            triangles[triangleOffset].Normal.VectorY = Faces[i].Normal.VectorY;
            triangles[triangleOffset].Normal.Z = Faces[i].Normal.Z;
            triangleOffset++;
        }
        for (int j = 0; j < Adjacency.Length; j++)
        {
            // Each point is scaled, then moved by center. With scale 2 and center (10,0,0), the
            // point (0.5,0,0) becomes (11,0,0).
            vertices[vertexOffset].VectorX = Adjacency[j].VectorX * scale + center.VectorX;
            vertices[vertexOffset].VectorY = Adjacency[j].VectorY * scale + center.VectorY;
            vertices[vertexOffset].Z = Adjacency[j].Z * scale + center.Z;
            vertexOffset++;
        }
    }

    public override void Render(Matrix42 transform, ColorValue color, uint flags, RenderPass pass)
    {
        ServiceLocator.GetSelectionManager().ApplyViewState(transform, color, flags, GetVertexCount(), pass);
    }
}
