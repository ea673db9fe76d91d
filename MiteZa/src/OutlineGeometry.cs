/*
 * Builds an outline mesh by thickening each triangle into a closed slab. The slabs are welded into
 * one connected mesh whose normals and crease edges are then recomputed.
 */
using System.Collections.Generic;

internal sealed class OutlineGeometry
{
    public static FoldableMesh BuildOutline(FoldableMesh mesh, float thickness)
    {
        List<Vector32> vertices = new List<Vector32>();
        for (int i = 0; i < mesh.GetTriangles().Length; i++)
        {
            Vector32[] face = mesh.GetFaceVertices(i);
            // The direction is the normalized vector from GetTransformedVertex(i). Vertices move
            // half the thickness each way, so a thickness of 2 puts the top and bottom layers 1
            // unit on either side of the face.
            Vector32 normal = mesh.GetTransformedVertex(i).Normalized();
            Vector32 offset = 0.5f * thickness * normal;
            Vector32[] top = { face[0] + offset, face[1] + offset, face[2] + offset };
            // The bottom layer lists vertices 0, 2, 1, which reverses its winding so it faces away
            // from the top.
            Vector32[] bottom = { face[0] - offset, face[2] - offset, face[1] - offset };
            Vector32[] sides =
            {
                top[0], top[1], top[2],
                bottom[0], bottom[1], bottom[2],
                top[1], bottom[1], top[2],
                top[1], bottom[2], bottom[1],
                top[0], bottom[2], top[1],
                top[0], bottom[0], bottom[2],
                bottom[0], top[2], bottom[1],
                bottom[0], top[0], top[2]
            };
            // Each face adds 24 vertices, forming eight triangles: top, bottom and two per edge.
            // That is why the triangle array is sized at a third of the vertex count.
            foreach (Vector32 vertex in sides)
            {
                vertices.Add(new Vector32(vertex));
            }
        }
        ConnectedMesh result = new ConnectedMesh(mesh.GetColor());
        result.SetTriangles(new Triangle[vertices.Count / 3]);
        result.WeldVertices(vertices.ToArray(), 30, 30, true, null);
        result.RecomputeNormals();
        result.BuildCreaseEdges(60, 35, true);
        return result;
    }
}
