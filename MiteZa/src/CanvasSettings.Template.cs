using System;

internal sealed partial class CanvasSettings
{
    private static readonly object templateLock = new object();

    /// <summary>
    /// Builds the shared unit-sphere template once: an icosahedron on the unit sphere, subdivided
    /// MeshDetail+1 times, with outward face normals and neighbor links inside the template.
    /// Clearing TemplateReady makes the next call rebuild it for a changed MeshDetail.
    /// </summary>
    private static void BuildTemplate()
    {
        // Fast path without the lock once the template exists.
        if (TemplateReady)
        {
            return;
        }
        lock (templateLock)
        {
            // Checked again under the lock, because another thread may have finished the build
            // while this one waited.
            if (TemplateReady)
            {
                return;
            }
            TemplatePending = true;
            // Golden ratio. The twelve points (±1, ±t, 0) and their cyclic permutations are the
            // corners of a regular icosahedron.
            float t = (1f + (float)Math.Sqrt(5.0)) / 2f;
            subdivisionVertices = new Vector32[] {
                new Vector32(-1f, t, 0f), new Vector32(1f, t, 0f), new Vector32(-1f, -t, 0f), new Vector32(1f, -t, 0f),
                new Vector32(0f, -1f, t), new Vector32(0f, 1f, t), new Vector32(0f, -1f, -t), new Vector32(0f, 1f, -t),
                new Vector32(t, 0f, -1f), new Vector32(t, 0f, 1f), new Vector32(-t, 0f, -1f), new Vector32(-t, 0f, 1f) };
            for (int index = 0; index < subdivisionVertices.Length; index++)
            {
                // Moved onto the unit sphere before any subdivision.
                subdivisionVertices[index] = subdivisionVertices[index].Normalized();
            }
            subdivisionFaces = new int[,] {
                { 0, 11, 5 }, { 0, 5, 1 }, { 0, 1, 7 }, { 0, 7, 10 }, { 0, 10, 11 },
                { 1, 5, 9 }, { 5, 11, 4 }, { 11, 10, 2 }, { 10, 7, 6 }, { 7, 1, 8 },
                { 3, 9, 4 }, { 3, 4, 2 }, { 3, 2, 6 }, { 3, 6, 8 }, { 3, 8, 9 },
                { 4, 9, 5 }, { 2, 4, 11 }, { 6, 2, 10 }, { 8, 6, 7 }, { 9, 8, 1 } };
            for (int level = 0; level < PrintSession.GetAppSettings().MeshDetail + 1; level++)
            {
                Subdivide();
            }
            Triangle[] triangles = new Triangle[SubdivisionTriangleCount()];
            for (int face = 0; face < triangles.Length; face++)
            {
                int first = subdivisionFaces[face, 0];
                int second = subdivisionFaces[face, 1];
                int third = subdivisionFaces[face, 2];
                // The normal is the cross product of two edges taken in the face's corner order,
                // so the winding sets its direction.
                Vector32 normal = Vector32.Cross(subdivisionVertices[second] - subdivisionVertices[first], subdivisionVertices[third] - subdivisionVertices[first]).Normalized();
                triangles[face] = new Triangle(first, second, third, normal);
            }
            ConnectedMesh.LinkNeighbors(triangles);
            // The arrays are published, and TemplateReady is set, only after the whole build,
            // neighbour links included.
            templateVertices = subdivisionVertices;
            templateTriangles = triangles;
            TemplatePending = false;
            TemplateReady = true;
        }
    }
}
