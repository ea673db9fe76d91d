/*
 * Builds an open-ended prism template and stamps stretched copies of it into shared mesh arrays.
 * Build lays out 12 vertices per side: a bottom cap wedge, two side triangles and a top cap wedge.
 * The shape has radius 0.5 and spans Z from 0 to 1. The constructor then calls BuildAdjacency, and
 * SliceSegment reads the resulting Adjacency and Faces arrays. SliceSegment scales each template
 * end and rotates and translates the copy so it runs from start to end. DrawLineWithFlags records
 * endpoint data and draws the bound vertex array as triangles.
 */
using System;

internal sealed class SpiralMeshBuilder : RenderableMesh {
    public int Segments = 9; /* Number of sides */
    public SpiralMeshBuilder(int sides) : base(StringPool.GetString(313659296)) {
        Segments = sides;
        Build();
        BuildAdjacency();
        }

    public override void Build() {
        int i, h;
        float r;
        double a, da;
        float x0, y0, x1, y1;
        int vsides = 4, vstacks = 3;
        // h is the per-side stride; for example 9 sides need 9 * 12 = 108 vertices.
        h = vsides * vstacks;
        this.Vertices2 = new Vector32[Segments * vsides * vstacks];
        r = 0.5f;
        da = Math.PI * 2.0 / Segments;
        a = 0.0;
        // For four sides, rotating 45° and scaling the radius to about 0.707 puts the corners at
        // (±0.5, ±0.5), giving a square of side 1.
        if (Segments == 4) { a = Math.PI * 0.25; r *= (float)Math.Sqrt(2.0); }
        for (i = 0; i < Segments; i++) {
            // Wraps so the last side closes back to the first corner.
            int j = (i + 1) % Segments;
            x0 = r * (float)Math.Cos(a + i * da);
            y0 = r * (float)Math.Sin(a + i * da);
            x1 = r * (float)Math.Cos(a + j * da);
            y1 = r * (float)Math.Sin(a + j * da);
            this.Vertices2[i * h + 0] = new Vector32(x0, y0, 0.0f);
            this.Vertices2[i * h + 1] = new Vector32(0.0f, 0.0f, 0.0f);
            this.Vertices2[i * h + 2] = new Vector32(x1, y1, 0.0f);
            this.Vertices2[i * h + 3] = new Vector32(x0, y0, 0.0f);
            this.Vertices2[i * h + 4] = new Vector32(x1, y1, 1.0f);
            this.Vertices2[i * h + 5] = new Vector32(x0, y0, 1.0f);
            this.Vertices2[i * h + 6] = new Vector32(x0, y0, 0.0f);
            this.Vertices2[i * h + 7] = new Vector32(x1, y1, 0.0f);
            this.Vertices2[i * h + 8] = new Vector32(x1, y1, 1.0f);
            this.Vertices2[i * h + 9] = new Vector32(x0, y0, 1.0f);
            this.Vertices2[i * h + 10] = new Vector32(x1, y1, 1.0f);
            this.Vertices2[i * h + 11] = new Vector32(0.0f, 0.0f, 1.0f);
            }
        this.ComputeNormals();
        }

    /// <summary>
    /// The caller must size the arrays for Adjacency.Length more vertices and Faces.Length more
    /// triangles past the current indices; both indices are advanced. hv and hl hold the starting
    /// offsets so template face and neighbour indices map into the shared arrays.
    /// </summary>
    public void SliceSegment(Triangle[] triangles, Vector32[] vertices, ref int vertexIndex, ref int triangleIndex, ref Vector32 start, float startScale, ref Vector32 end, float endScale) {
        int i, j;
        int hl = triangleIndex;
        int hv = vertexIndex;
        float dist;
        Vector32 direction = (end - start);
        dist = direction.Length();
        direction.Normalize();
        Vector32 up = Vector32.Up;
        // Rotates the template's up axis onto the segment direction, then moves it to start.
        Matrix42 transform = Matrix42.CreateRotationBetween(ref up, ref direction, false) * Matrix42.CreateTranslation(start.VectorX, start.VectorY, start.Z);
        for (j = 0; j < this.Adjacency.Length; j++) {
            // Z below 0.5 marks the template's bottom ring (Z 0), scaled by startScale. The top
            // ring (Z 1) takes endScale and the segment length as Z. Example: start (0,0,0) and
            // end (0,0,10) put the top at Z 10 before the transform.
            if (this.Adjacency[j].Z < 0.5f) {
                vertices[vertexIndex].VectorX = this.Adjacency[j].VectorX * startScale;
                vertices[vertexIndex].VectorY = this.Adjacency[j].VectorY * startScale;
                }
            else {
                vertices[vertexIndex].VectorX = this.Adjacency[j].VectorX * endScale;
                vertices[vertexIndex].VectorY = this.Adjacency[j].VectorY * endScale;
                vertices[vertexIndex].Z = dist;
                }
            Vector32.Transform(ref vertices[vertexIndex], ref transform, out vertices[vertexIndex]);
            vertexIndex++;
            }
        for (i = 0; i < this.Faces.Length; i++) {
            triangles[triangleIndex].Vertices.First = this.Faces[i].Vertices.First + hv;
            triangles[triangleIndex].Vertices.Second = this.Faces[i].Vertices.Second + hv;
            triangles[triangleIndex].Vertices.Third = this.Faces[i].Vertices.Third + hv;
            triangles[triangleIndex].Neighbors.First = this.Faces[i].Neighbors.First + hl;
            triangles[triangleIndex].Neighbors.Second = this.Faces[i].Neighbors.Second + hl;
            triangles[triangleIndex].Neighbors.Third = this.Faces[i].Neighbors.Third + hl;
            triangles[triangleIndex].ComputeNormal(vertices, out triangles[triangleIndex].Normal);
            triangleIndex++;
            }
        }

    /// <summary>
    /// Draws with flags set to 0.
    /// </summary>
    public void DrawLine(Vector32 start, float v1, Vector32 end, float v2, SkiaSharp.SKColor color) { this.DrawLineWithFlags(start, v1, end, v2, color, 0u); }

    public void DrawLineWithFlags(Vector32 start, float v1, Vector32 end, float v2, SkiaSharp.SKColor color, uint flags) {
        // Rebuilds state first so the draw uses current buffers.
        if (this.NeedsRebuild) {
            this.ResetState();
            }
        ServiceLocator.GetInputManager().RecordPoints(start, v1, end, v2, SkiaHelpers.ToHsla(color), flags);
        AppBootstrap.GetDeviceService().GlBindVertexArray(this.BufferId);
        AppBootstrap.GetDeviceService().GlDrawArrays(PrimitiveType.Triangles, 0, this.GetVertexCount());
        // Unbinds the vertex array before the program is reset.
        AppBootstrap.GetDeviceService().GlBindVertexArray(0);
        ServiceLocator.GetInputManager().ResetProgram();
        }

    public override void Render(Matrix42 transform, ColorValue color, uint flags, RenderPass pass) {
        // Only applies uniforms; no draw call is issued here.
        ServiceLocator.GetRenderManager().ApplyUniforms(transform, color, flags, this.GetVertexCount(), pass);
        }
    }
