/*
 * Builds a template mesh of Sides spokes meeting at the center, extruded from Z 0 to Z 1.
 * AppendRingQuads copies that template between two 3D points with separate start and end radii,
 * writing into caller-owned arrays and advancing shared indices. DrawStroke and DrawStrokeBatch
 * instead draw the uploaded buffer once per call, passing endpoints, radii, color and an id to the
 * input manager.
 */
using System;
using System.Runtime.CompilerServices;
using Axtra3D.Bridge.SDK;
using Global;
using SkiaSharp;

internal sealed class TubeMesh : RenderableMesh
{
    /// <summary>
    /// The default is replaced by the constructor argument before Build reads it.
    /// </summary>
    public int Sides = 4;

    public TubeMesh(int sides)
        : base(StringPool.GetString(313659272) + sides.ToString())
    {
        Sides = sides;
        // Sides is set first because Build sizes Vertices2 from it.
        Build();
        BuildAdjacency();
    }

    public override void Build()
    {
        int side;
        int verticesPerSide;
        Vector2 innerMinus;
        Vector2 innerPlus;
        Vector2 outerMinus;
        Vector2 outerPlus;
        float radius;
        double step;
        Vector2 direction;
        // Each side emits 12 triangles: two bottom, one bottom hub fill, two top, one top hub fill
        // and three two-triangle wall quads. Six sides give 216 vertices.
        int trianglesPerSide = 12;
        int cornersPerTriangle = 3;
        verticesPerSide = trianglesPerSide * cornersPerTriangle;
        this.Vertices2 = new Vector32[Sides * trianglesPerSide * cornersPerTriangle];
        radius = 0.5f;
        step = Math.PI * 2.0 / Sides;
        double startAngle = 0.0;
        float width = 0.4f * radius;
        float halfWidth = 0.5f * width;
        for (side = 0; side < Sides; side++)
        {
            float x = radius * (float)Math.Cos(startAngle + side * step);
            float y = radius * (float)Math.Sin(startAngle + side * step);
            Vector2 outer = new Vector2(x, y);
            direction = outer.Normalized();
            // Turns the spoke direction 90° and scales it to halfWidth, 0.1 for radius 0.5, giving
            // the spoke's two long edges.
            Vector2 offset = new Vector2(0f - direction.VectorY, direction.VectorX) * halfWidth;
            // Pulls the inner corners to where neighboring spoke edges meet. With 4 sides, tan 45°
            // is 1, so innerDistance is 0.1; side 0's innerPlus (0.1, 0.1) then equals side 1's
            // innerMinus, closing the hub without gaps.
            float innerDistance = halfWidth / (float)Math.Tan((double)step / 2.0);
            Vector2 inner = direction * innerDistance;
            innerMinus = inner - offset;
            outerMinus = outer - offset;
            outerPlus = outer + offset;
            innerPlus = inner + offset;
            Vertices2[side * verticesPerSide] = new Vector32(innerMinus, 0f);
            Vertices2[side * verticesPerSide + 1] = new Vector32(innerPlus, 0f);
            Vertices2[side * verticesPerSide + 2] = new Vector32(outerPlus, 0f);
            Vertices2[side * verticesPerSide + 3] = new Vector32(innerMinus, 0f);
            Vertices2[side * verticesPerSide + 4] = new Vector32(outerPlus, 0f);
            Vertices2[side * verticesPerSide + 5] = new Vector32(outerMinus, 0f);
            Vertices2[side * verticesPerSide + 6] = new Vector32(innerPlus, 0f);
            Vertices2[side * verticesPerSide + 7] = new Vector32(innerMinus, 0f);
            // Joins the spoke's inner edge to the origin to fill the hub at Z 0; entry 16 does the
            // same at Z 1.
            Vertices2[side * verticesPerSide + 8] = new Vector32(0f, 0f, 0f);
            Vertices2[side * verticesPerSide + 9] = new Vector32(innerMinus, 1f);
            Vertices2[side * verticesPerSide + 10] = new Vector32(outerPlus, 1f);
            Vertices2[side * verticesPerSide + 11] = new Vector32(innerPlus, 1f);
            Vertices2[side * verticesPerSide + 12] = new Vector32(innerMinus, 1f);
            Vertices2[side * verticesPerSide + 13] = new Vector32(outerMinus, 1f);
            Vertices2[side * verticesPerSide + 14] = new Vector32(outerPlus, 1f);
            Vertices2[side * verticesPerSide + 15] = new Vector32(innerPlus, 1f);
            Vertices2[side * verticesPerSide + 16] = new Vector32(0f, 0f, 1f);
            Vertices2[side * verticesPerSide + 17] = new Vector32(innerMinus, 1f);
            // Entries 18 to 35 are three walls spanning Z 0 to 1: the minus edge, the outer end
            // and the plus edge.
            Vertices2[side * verticesPerSide + 18] = new Vector32(innerMinus, 0f);
            Vertices2[side * verticesPerSide + 19] = new Vector32(outerMinus, 0f);
            Vertices2[side * verticesPerSide + 20] = new Vector32(outerMinus, 1f);
            Vertices2[side * verticesPerSide + 21] = new Vector32(innerMinus, 0f);
            Vertices2[side * verticesPerSide + 22] = new Vector32(outerMinus, 1f);
            Vertices2[side * verticesPerSide + 23] = new Vector32(innerMinus, 1f);
            Vertices2[side * verticesPerSide + 24] = new Vector32(outerMinus, 0f);
            Vertices2[side * verticesPerSide + 25] = new Vector32(outerPlus, 0f);
            Vertices2[side * verticesPerSide + 26] = new Vector32(outerPlus, 1f);
            Vertices2[side * verticesPerSide + 27] = new Vector32(outerMinus, 0f);
            Vertices2[side * verticesPerSide + 28] = new Vector32(outerPlus, 1f);
            Vertices2[side * verticesPerSide + 29] = new Vector32(outerMinus, 1f);
            Vertices2[side * verticesPerSide + 30] = new Vector32(outerPlus, 0f);
            Vertices2[side * verticesPerSide + 31] = new Vector32(innerPlus, 0f);
            Vertices2[side * verticesPerSide + 32] = new Vector32(innerPlus, 1f);
            Vertices2[side * verticesPerSide + 33] = new Vector32(outerPlus, 0f);
            Vertices2[side * verticesPerSide + 34] = new Vector32(innerPlus, 1f);
            Vertices2[side * verticesPerSide + 35] = new Vector32(outerPlus, 1f);
        }

        ComputeNormals();
    }

    /// <summary>
    /// Appends one stretched template copy. The arrays need room for Adjacency.Length more vertices
    /// and Faces.Length more triangles past the current indices, which advance by those counts.
    /// </summary>
    public void AppendRingQuads(Triangle[] triangles, Vector32[] vertices, ref int vertexIndex, ref int triangleIndex, ref Vector32 start, float startRadius, ref Vector32 end, float endRadius)
    {
        int face;
        int firstTriangle = triangleIndex;
        int firstVertex = vertexIndex;
        float length;
        Vector32 axis = end - start;
        // Taken before Normalize so the end ring can be placed at the true distance between the
        // points.
        length = axis.Length();
        axis.Normalize();
        Vector32 up = Vector32.Up;
        // Rotates Vector32.Up onto the stroke direction, then moves the result to start.
        Matrix42 transform = Matrix42.CreateRotationBetween(ref up, ref axis, false) * Matrix42.CreateTranslation(start.VectorX, start.VectorY, start.Z);
        for (int vertex = 0; vertex < Adjacency.Length; vertex++)
        {
            // The template's Z is 0 or 1, and 0.5 splits the start ring from the end ring.
            // End vertices get the real length as Z, while start vertices keep their template Z.
            if (Adjacency[vertex].Z < 0.5f)
            {
                // Example: with start radius 0.2, template XY (0.5, 0.1) becomes (0.1, 0.02); with
                // end radius 0.1 it becomes (0.05, 0.01).
                vertices[vertexIndex].VectorX = Adjacency[vertex].VectorX * startRadius;
                vertices[vertexIndex].VectorY = Adjacency[vertex].VectorY * startRadius;
            }
            else
            {
                vertices[vertexIndex].VectorX = Adjacency[vertex].VectorX * endRadius;
                vertices[vertexIndex].VectorY = Adjacency[vertex].VectorY * endRadius;
                vertices[vertexIndex].Z = length;
            }
            Vector32.Transform(ref vertices[vertexIndex], ref transform, out vertices[vertexIndex]);
            vertexIndex++;
        }

        for (face = 0; face < Faces.Length; face++)
        {
            // Template indices are local, so vertex and neighbor indices shift by firstVertex and
            // firstTriangle; with firstVertex 100, template vertex 5 becomes 105, keeping each
            // copy self-contained.
            triangles[triangleIndex].Vertices.First = Faces[face].Vertices.First + firstVertex;
            triangles[triangleIndex].Vertices.Second = Faces[face].Vertices.Second + firstVertex;
            triangles[triangleIndex].Vertices.Third = Faces[face].Vertices.Third + firstVertex;
            triangles[triangleIndex].Neighbors.First = Faces[face].Neighbors.First + firstTriangle;
            triangles[triangleIndex].Neighbors.Second = Faces[face].Neighbors.Second + firstTriangle;
            triangles[triangleIndex].Neighbors.Third = Faces[face].Neighbors.Third + firstTriangle;
            // Uses the already transformed vertices, so the normal matches the placed copy.
            triangles[triangleIndex].ComputeNormal(vertices, out triangles[triangleIndex].Normal);
            triangleIndex++;
        }
    }

    public void DrawStroke(Vector32 start, float startRadius, Vector32 end, float endRadius, SKColor color)
    {
        // Rebuilds stale state before the buffer is bound.
        if (NeedsRebuild)
        {
            ResetState();
        }

        // Sends endpoints, radii and the HSLA color with id 0, so this differs from
        // DrawStrokeBatch only by its fixed id.
        ServiceLocator.GetInputManager().RecordPoints(start, startRadius, end, endRadius, SkiaHelpers.ToHsla(color), 0u);
        // Binds the mesh buffer, draws every vertex as triangles, then binds 0 so no buffer stays
        // bound.
        AppBootstrap.GetDeviceService().BindBuffer(BufferId);
        AppBootstrap.GetDeviceService().DrawArrays(PrimitiveType.Triangles, 0, GetVertexCount());
        AppBootstrap.GetDeviceService().BindBuffer(0);
        ServiceLocator.GetInputManager().ResetProgram();
    }

    public void DrawStrokeBatch(Vector32 start, float startRadius, Vector32 end, float endRadius, SKColor color, uint id)
    {
        if (NeedsRebuild)
        {
            ResetState();
        }

        ServiceLocator.GetInputManager().RecordPoints(start, startRadius, end, endRadius, SkiaHelpers.ToHsla(color), id);
        AppBootstrap.GetDeviceService().BindBuffer(BufferId);
        AppBootstrap.GetDeviceService().DrawArrays(PrimitiveType.Triangles, 0, GetVertexCount());
        AppBootstrap.GetDeviceService().BindBuffer(0);
        ServiceLocator.GetInputManager().ResetProgram();
    }

    // The beam code calls every shaft mesh with the SpiralMeshBuilder names.
    public void SliceSegment(Triangle[] triangles, Vector32[] vertices, ref int vertexIndex, ref int triangleIndex, ref Vector32 start, float startRadius, ref Vector32 end, float endRadius) => AppendRingQuads(triangles, vertices, ref vertexIndex, ref triangleIndex, ref start, startRadius, ref end, endRadius);

    public void DrawLine(Vector32 start, float startRadius, Vector32 end, float endRadius, SKColor color) => DrawStroke(start, startRadius, end, endRadius, color);

    public void DrawLineWithFlags(Vector32 start, float startRadius, Vector32 end, float endRadius, SKColor color, uint id) => DrawStrokeBatch(start, startRadius, end, endRadius, color, id);

    public override void Render(Matrix42 transform, ColorValue color, uint id, RenderPass pass)
    {
        // Hands the transform, color, id, pass and this mesh's vertex count to the render manager.
        ServiceLocator.GetRenderManager().ApplyUniforms(transform, color, id, GetVertexCount(), pass);
    }
}
