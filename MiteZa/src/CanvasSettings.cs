/*
 * Builds and measures a sphere-shaped mesh type in two forms. Instances copy a shared template of
 * vertices and triangles, then scale and move it to a given diameter and centre, and compute area,
 * volume and centroid from the transformed vertices. Static helpers append that template, or a
 * separately built latitude/longitude sphere, into caller-owned arrays at running offsets.
 * Template data and the lat/long mesh live in static fields that every instance and caller shares,
 * and each is built lazily on first use. A separate subdivision routine splits each face into four
 * and pushes the new points onto the unit sphere.
 */
using System;
using SkiaSharp;

[FileType(MiteZa.io.FTypes.FSphere)]
internal sealed partial class CanvasSettings : FoldableMesh, IPersistable
{
    /// <summary>
    /// Shared template geometry copied into each new instance and each AppendProfile call.
    /// </summary>
    private static Vector32[] templateVertices;
    private static Triangle[] templateTriangles;
    /// <summary>
    /// Working buffers for Subdivide; each pass replaces both with the next, finer level.
    /// </summary>
    private static Vector32[] subdivisionVertices;
    private static int[,] subdivisionFaces;
    public static bool TemplateReady = false;
    public static bool TemplatePending = false;
    /// <summary>
    /// Guards BuildMesh; nothing shown clears it, so a later change to Segments does not rebuild
    /// MeshVertices once this is true.
    /// </summary>
    public static bool MeshReady = false;
    public static Vector32[] MeshVertices;
    public static Vector32[] MeshNormals;
    /// <summary>
    /// Number of longitude and latitude bands in the lat/long mesh; 13 gives 13 * 24 = 312
    /// triangles.
    /// </summary>
    public static int Segments = 13;
    public CanvasSettings(float diameter, Vector32 center, SKColor color, bool reserved = false, bool reservedExtra = false) : base(color)
    {
        // The radius is 5% larger than half the diameter, e.g. diameter 10 gives radius 5.25.
        float radius = 1.05f * diameter / 2.0f;
        Vector32 position = center;
        SupportBuilder.SharedTimer.Start();
        BuildTemplate();
        CanvasSettings mesh = this;
        // Fresh arrays are allocated and the template copied in, so this instance writes to its
        // own arrays and not to the shared static ones.
        Vector32[] vertices = new Vector32[templateVertices.Length];
        mesh.SetVertices(vertices);
        SetTriangles(new Triangle[templateTriangles.Length]);
        ResetTriangleIndices();
        templateTriangles.CopyTo(GetTriangles(), 0);
        templateVertices.CopyTo(GetVertices(), 0);
        // Neighbour links are connected only after both triangles and vertices have been copied
        // in.
        ConnectNeighbors();
        SupportBuilder.SharedTimer.Stop();
        Matrix42 scale = Matrix42.CreateScale(radius);
        Matrix42 translation = Matrix42.CreateTranslation(position);
        // Scale is applied before translation so that the centre offset is not itself multiplied
        // by the radius.
        ApplyTransformState(scale);
        ApplyTransformState(translation);
        // Bounds are a cube of half-size radius around the origin.
        SetBounds(new BoundingBox3(-radius * Vector32.One, radius * Vector32.One));
    }
    public short PropertyCount
    {
        get
        {
            return 0;
        }
    }
    /// <summary>
    /// While TypeRegistry.IsValidating is set, nothing is written, which matches PropertyCount
    /// reporting zero properties.
    /// </summary>
    public new void WriteProperties(DataWriter writer)
    {
        if (!TypeRegistry.IsValidating)
        {
            base.WriteProperties(writer);
        }
    }
    /// <summary>
    /// Mirrors WriteProperties: reading is skipped during validation, so both sides stay in step.
    /// </summary>
    public new void ReadProperties(ISettingsReader reader)
    {
        if (!TypeRegistry.IsValidating)
        {
            base.ReadProperties(reader);
        }
    }
    /// <summary>
    /// Returns the number of template triangles, building the template first if needed; 0 if it is
    /// still null afterwards.
    /// </summary>
    public static int ProfileVertexCount()
    {
        if (!TemplateReady)
        {
            BuildTemplate();
        }

        if (templateTriangles != null)
        {
            return templateTriangles.Length;
        }
        return 0;
    }
    /// <summary>
    /// Returns the number of template vertices, with the same lazy build and null fallback as
    /// ProfileVertexCount.
    /// </summary>
    public static int ProfilePointCount()
    {
        if (!TemplateReady)
        {
            BuildTemplate();
        }
        if (templateVertices != null)
        {
            return templateVertices.Length;
        }
        return 0;
    }
    public CanvasSettings CloneTyped()
    {
        CanvasSettings source = this;
        return (CanvasSettings)source.CloneCore();
    }
    /// <summary>
    /// The cast throws InvalidCastException if the base clone is not a CanvasSettings.
    /// </summary>
    protected override FoldableMesh CloneCore()
    {
        return (CanvasSettings)base.CloneCore();
    }
    /// <summary>
    /// Starting from 20 faces, each level multiplies by 4, with MeshDetail + 1 levels: MeshDetail 0
    /// gives 80, MeshDetail 1 gives 320.
    /// </summary>
    private static int SubdivisionTriangleCount()
    {
        int count = 20;
        for (int level = 0; level < PrintSession.GetAppSettings().MeshDetail + 1; level++)
        {
            count *= 4;
        }
        return count;
    }
    /// <summary>
    /// Averages the world-space positions of all vertices. With no vertices the loop never runs and
    /// the result is zero.
    /// </summary>
    public Vector32 Centroid()
    {
        float weight = 1.0f / GetVertices().Length;
        Vector32 sum = Vector32.Zero;
        for (int index = 0; index < GetVertices().Length; index++)
        {
            sum += weight * TransformToWorld(GetVertices()[index]);
        }
        return sum;
    }
    /// <summary>
    /// Distance from the first world-space vertex to the centroid, so every vertex is taken to lie
    /// at the same distance from the centre.
    /// </summary>
    public float Radius()
    {
        return (TransformToWorld(GetVertices()[0]) - Centroid()).Length();
    }
    /// <summary>
    /// The area is cached: it is recomputed as 4πr² only when areaDirty is set, and the flag is
    /// cleared before the work.
    /// </summary>
    public override float ComputeMeshArea()
    {
        if (areaDirty)
        {
            areaDirty = false;
            float radius = Radius();
            SetSurfaceArea(12.566371f * radius * radius);
        }
        return GetSurfaceArea();
    }
    /// <summary>
    /// Same caching pattern as the area, using 4πr³/3 and volumeDirty.
    /// </summary>
    public override float ComputeVolume()
    {
        if (volumeDirty)
        {
            volumeDirty = false;
            float radius = Radius();
            SetVolume(4.1887903f * radius * radius * radius);
        }
        return GetVolume();
    }
    /// <summary>
    /// Maps each point to a dense index: a new point gets lookup.Count before insertion (0, 1, 2,
    /// …), and a repeat returns its stored index. Matching uses exact Vector32 equality, so shared
    /// edge points merge only when they are bit-identical.
    /// </summary>
    private static int[] IndexVertices(System.Collections.Generic.Dictionary<Vector32, int> lookup, Vector32[] points)
    {
        int[] indices = new int[points.Length];
        for (int index = 0; index < points.Length; index++)
        {
            int existing = 0;
            if (!lookup.TryGetValue(points[index], out existing))
            {
                lookup.Add(points[index], lookup.Count);
                indices[index] = lookup.Count - 1;
            }
            else
            {
                indices[index] = existing;
            }
        }
        return indices;
    }
    /// <summary>
    /// Splits every face of subdivisionFaces into three corner triangles and one middle triangle.
    /// Points are deduplicated across faces through one shared lookup, so each pass yields four
    /// times as many faces.
    /// </summary>
    private static void Subdivide()
    {
        int[,] faces = new int[subdivisionFaces.GetLength(0) * 4, 3];
        System.Collections.Generic.Dictionary<Vector32, int> lookup = new System.Collections.Generic.Dictionary<Vector32, int>();
        for (int face = 0; face < subdivisionFaces.GetLength(0); face++)
        {
            Vector32 first = subdivisionVertices[subdivisionFaces[face, 0]];
            Vector32 second = subdivisionVertices[subdivisionFaces[face, 1]];
            Vector32 third = subdivisionVertices[subdivisionFaces[face, 2]];

            // Normalising the sum of two unit vectors gives the direction of their midpoint, which
            // puts the new vertex on the unit sphere.
            Vector32 edge = Vector32.Add(first, second);

            Vector32 firstSecond = edge.Normalized();

            edge = Vector32.Add(second, third);

            Vector32 secondThird = edge.Normalized();

            edge = Vector32.Add(third, first);

            Vector32 thirdFirst = edge.Normalized();
            // Each corner triangle keeps the original corner followed by its two adjacent
            // midpoints, in the same order as the parent face's corners.
            int[] cornerFirst = IndexVertices(lookup, new Vector32[] {
            first, firstSecond, thirdFirst });
            faces[face * 4, 0] = cornerFirst[0];
            faces[face * 4, 1] = cornerFirst[1];
            faces[face * 4, 2] = cornerFirst[2];
            int[] cornerSecond = IndexVertices(lookup, new Vector32[] {
            firstSecond, second, secondThird });
            faces[face * 4 + 1, 0] = cornerSecond[0];
            faces[face * 4 + 1, 1] = cornerSecond[1];
            faces[face * 4 + 1, 2] = cornerSecond[2];
            int[] cornerThird = IndexVertices(lookup, new Vector32[] {
            secondThird, third, thirdFirst });
            faces[face * 4 + 2, 0] = cornerThird[0];
            faces[face * 4 + 2, 1] = cornerThird[1];
            faces[face * 4 + 2, 2] = cornerThird[2];
            // The middle triangle is made only of the three midpoints.
            int[] middle = IndexVertices(lookup, new Vector32[] {
            thirdFirst, firstSecond, secondThird });
            faces[face * 4 + 3, 0] = middle[0];
            faces[face * 4 + 3, 1] = middle[1];
            faces[face * 4 + 3, 2] = middle[2];
        }
        // The vertex array is rebuilt from the lookup: the indices form the dense range
        // 0..Count-1, so each entry fills exactly one slot.
        subdivisionFaces = faces;
        Vector32[] vertices = new Vector32[lookup.Count];
        foreach (System.Collections.Generic.KeyValuePair<Vector32, int> entry in lookup)
        {
            vertices[entry.Value] = entry.Key;
        }
        subdivisionVertices = vertices;
    }
    /// <summary>
    /// Appends the template into caller-sized arrays. Vertex indices are shifted by vertexOffset
    /// and neighbour indices by the first triangle slot used. Vertices are scaled and then moved to
    /// center.
    /// </summary>
    public static void AppendProfile(Triangle[] triangles, Vector32[] vertices, ref int vertexOffset, ref int triangleOffset, ref Vector32 center, float scale)
    {
        BuildTemplate();
        int triangleStart = triangleOffset;
        for (int index = 0; index < templateTriangles.Length; index++)
        {
            // vertexOffset still holds its entry value here, because it only advances in the
            // vertex loop below; this order keeps the indices pointing at the vertices appended
            // next.
            triangles[triangleOffset].Vertices.First = templateTriangles[index].Vertices.First + vertexOffset;
            triangles[triangleOffset].Vertices.Second = templateTriangles[index].Vertices.Second + vertexOffset;
            triangles[triangleOffset].Vertices.Third = templateTriangles[index].Vertices.Third + vertexOffset;
            triangles[triangleOffset].Neighbors.First = templateTriangles[index].Neighbors.First + triangleStart;
            triangles[triangleOffset].Neighbors.Second = templateTriangles[index].Neighbors.Second + triangleStart;
            triangles[triangleOffset].Neighbors.Third = templateTriangles[index].Neighbors.Third + triangleStart;
            triangles[triangleOffset].Normal.VectorX = templateTriangles[index].Normal.VectorX;
            triangles[triangleOffset].Normal.VectorY = templateTriangles[index].Normal.VectorY;
            triangles[triangleOffset].Normal.Z = templateTriangles[index].Normal.Z;
            triangleOffset++;
        }
        for (int index = 0; index < templateVertices.Length; index++)
        {
            vertices[vertexOffset].VectorX = templateVertices[index].VectorX * scale + center.VectorX;
            vertices[vertexOffset].VectorY = templateVertices[index].VectorY * scale + center.VectorY;
            vertices[vertexOffset].Z = templateVertices[index].Z * scale + center.Z;
            vertexOffset++;
        }
    }
    /// <summary>
    /// Triangle count of the lat/long mesh per band: one triangle at each pole plus two for each of
    /// the Segments - 2 inner cells, i.e. 2 * Segments - 2.
    /// </summary>
    public static int SphereVertexCount()
    {
        int segments = Segments;
        return segments * (segments * 2 - 2);
    }
    private static void BuildMesh()
    {
        // Radius 0.5 gives a unit-diameter sphere, so the scale passed to AppendMesh acts as a
        // diameter.
        float radius = 0.5f;
        double longitudeStep = 6.283185307179586 / Segments;
        double latitudeStep = Math.PI / Segments;
        // Three positions are stored per triangle, with no shared vertices.
        Vector32[] buffer = new Vector32[SphereVertexCount() * 3];
        Vector32[] positions = buffer;
        Vector32[] normals = new Vector32[positions.Length];
        int triangle = 0;
        for (int longitude = 0, nextLongitude = 1; longitude < Segments; longitude++, nextLongitude++)
        {
            for (int latitude = 0, nextLatitude = 1; latitude < Segments; latitude++, nextLatitude++)
            {
                Vector32 nextLongitudePoint, nextLatitudePoint;
                double phi = longitude * longitudeStep;
                // The modulo wraps the last longitude band back to 0 so the seam closes.
                double nextPhi = nextLongitude % Segments * longitudeStep;
                double theta = latitude * latitudeStep;
                double nextTheta = nextLatitude * latitudeStep;
                // The top band forms a single triangle that fans out from the pole point.
                if (latitude == 0)
                {
                    Vector32 pole = MathUtil.FromSpherical(radius, phi, theta);
                    Vector32 below = MathUtil.FromSpherical(radius, phi, nextTheta);
                    Vector32 belowNext = MathUtil.FromSpherical(radius, nextPhi, nextTheta);
                    positions[triangle * 3] = pole;
                    positions[triangle * 3 + 1] = below;
                    positions[triangle * 3 + 2] = belowNext;
                    triangle++;
                }
                else if (latitude == Segments - 1)
                {
                    Vector32 current = MathUtil.FromSpherical(radius, phi, theta);
                    Vector32 currentNext = MathUtil.FromSpherical(radius, nextPhi, theta);
                    Vector32 pole = MathUtil.FromSpherical(radius, phi, nextTheta);
                    positions[triangle * 3] = currentNext;
                    positions[triangle * 3 + 1] = current;
                    positions[triangle * 3 + 2] = pole;
                    triangle++;
                }
                else
                {
                    Vector32 current = MathUtil.FromSpherical(radius, phi, theta);
                    nextLongitudePoint = MathUtil.FromSpherical(radius, nextPhi, theta);
                    nextLatitudePoint = MathUtil.FromSpherical(radius, phi, nextTheta);
                    Vector32 diagonal = MathUtil.FromSpherical(radius, nextPhi, nextTheta);
                    positions[triangle * 3] = current;
                    positions[triangle * 3 + 1] = nextLatitudePoint;
                    positions[triangle * 3 + 2] = nextLongitudePoint;
                    triangle++;
                    positions[triangle * 3] = nextLongitudePoint;
                    positions[triangle * 3 + 1] = nextLatitudePoint;
                    positions[triangle * 3 + 2] = diagonal;
                    triangle++;
                }
            }
        }
        // Each triangle gets one flat unit normal from its edge cross product, copied to all three
        // of its corners.
        for (int index = 0; index < positions.Length / 3; index++)
        {
            Vector32 edgeA = positions[index * 3 + 1] - positions[index * 3];
            Vector32 edgeB = positions[index * 3 + 2] - positions[index * 3];
            Vector32 normal = Vector32.Cross(edgeA, edgeB).Normalized();
            normals[index * 3] = normal;
            normals[index * 3 + 1] = normal;
            normals[index * 3 + 2] = normal;
        }
        MeshVertices = positions;
        MeshNormals = normals;
        MeshReady = true;
    }

    /// <summary>
    /// Copies the cached mesh, scaled and centred, into positions. It then recomputes per-triangle
    /// normals from the moved positions, without normalising; each normal's length is twice the
    /// triangle's scaled area.
    /// </summary>
    public static void AppendMesh(Vector32[] positions, Vector32[] normals, ref int positionOffset, ref int normalOffset, ref Vector32 center, float scale)
    {
        // The start offset is captured before positionOffset advances, so the normal pass can read
        // back the triangles just written.
        int start = positionOffset;
        if (!MeshReady)
        {
            BuildMesh();
        }
        for (int index = 0; index < MeshVertices.Length; index++)
        {
            positions[positionOffset].VectorX = MeshVertices[index].VectorX * scale + center.VectorX;
            positions[positionOffset].VectorY = MeshVertices[index].VectorY * scale + center.VectorY;
            positions[positionOffset].Z = MeshVertices[index].Z * scale + center.Z;
            positionOffset++;
        }
        Vector32 edgeA = Vector32.Zero;
        Vector32 edgeB = Vector32.Zero;
        Vector32 normal = Vector32.Zero;
        int baseIndex = 0;
        for (int index = 0; index < MeshVertices.Length / 3; index++)
        {
            baseIndex = start + index * 3;
            edgeA = positions[baseIndex + 1] - positions[baseIndex];
            edgeB = positions[baseIndex + 2] - positions[baseIndex];
            Vector32.Cross(ref edgeA, ref edgeB, out normal);
            normals[normalOffset] = normal;
            normalOffset++;
            normals[normalOffset] = normal;
            normalOffset++;
            normals[normalOffset] = normal;
            normalOffset++;
        }
    }
}
