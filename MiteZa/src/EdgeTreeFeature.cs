/*
 * Keeps a model's crease edges as ordered chains, saves and loads them, copies them for another
 * model, flattens them into line vertices, and walks them to lay down support points.
 * GenerateEdges resolves each chain's edges in place, lets PlaceStartPoint add a start point or
 * resume a pending spacing, then steps along the chain at fixed spacing, carrying the leftover
 * from edge to edge. The carryOver array, indexed by vertex, passes that leftover between chains
 * that meet at a vertex. With refine set, RefineOnSurface may move each point sideways off a sharp
 * crease.
 */
using System;
using System.Collections.Generic;
using System.Linq;

[FileType(MiteZa.io.FTypes.FEdgeTree)]
internal sealed class EdgeTreeFeature : IPersistable
{
    /// <summary>
    /// Each inner list is one chain in walking order; GenerateEdges treats the last edge's
    /// SecondIndex as the chain's end vertex. ReadProperties replaces the whole list.
    /// </summary>
    public List<List<Edge>> EdgeGroups;
    /// <summary>
    /// Handed to every SupportPoint made here; WriteProperties does not write it, so after loading
    /// it is whatever the constructor received.
    /// </summary>
    public MiteZa.objects.StlModel model;
    public EdgeTreeFeature(MiteZa.objects.StlModel model, List<List<Edge>> edgeGroups)
    {
        EdgeGroups = edgeGroups;
        this.model = model;
    }

    public EdgeTreeFeature(MiteZa.objects.StlModel model)
    {
        EdgeGroups = new List<List<Edge>>();
        this.model = model;
    }

    public short PropertyCount => 1;

    public void WriteProperties(DataWriter writer)
    {
        TypeRegistry.ApplyDepth(writer, PropertyCount);
        // ReadProperties reads in the same order: depth header first, then the groups.
        writer.Write(EdgeGroups);
    }

    public void ReadProperties(ISettingsReader reader)
    {
        TypeRegistry.LoadDepth(reader);
        EdgeGroups = reader.GetLayerGroups();
    }

    public EdgeTreeFeature CopyForModel(MiteZa.objects.StlModel newModel)
    {
        // ToList gives the copy its own inner lists, so adding or removing edges in one chain
        // leaves the other feature's chain as it was.
        EdgeTreeFeature value = new EdgeTreeFeature(newModel);
        foreach (List<Edge> strip in EdgeGroups)
        {
            value.EdgeGroups.Add(strip.ToList());
        }

        return value;
    }

    /// <summary>
    /// Two entries per edge, first vertex then second, for drawing as separate segments; chains of
    /// 3 and 2 edges give 10 entries. Null or empty groups give an empty array.
    /// </summary>
    public Vector32[] BuildEdgeVertices(Vector32[] vertices)
    {
        if (EdgeGroups == null || EdgeGroups.Count == 0)
        {
            return new Vector32[0];
        }

        Vector32[] value = new Vector32[2 * EdgeGroups.Sum((List<Edge> group) => group.Count)];
        int index = 0;
        foreach (List<Edge> item in EdgeGroups)
        {
            foreach (Edge edge in item)
            {
                value[index] = vertices[edge.FirstIndex];
                value[index + 1] = vertices[edge.SecondIndex];
                index += 2;
            }
        }

        return value;
    }

    public void GenerateEdges(FoldableMesh mesh, CreaseType creaseType, List<SupportPoint> points, float spacing, float minHeight, Guid groupId, bool refine, float refineDistance, float minLateral, Vector32[] vertices, Vector32[] faceNormals, float[] carryOver, bool[] startFlags)
    {
        List<Edge> edges = null;
        int revision = 0;
        int count = points.Count;
        LineStyle style = LineStyle.Default;
        // Points on convex creases get the highlighted style; every other crease type keeps the
        // default.
        if (creaseType == CreaseType.Convex)
        {
            style = LineStyle.Highlighted;
        }

        foreach (List<Edge> group in EdgeGroups)
        {
            edges = group;
            if (edges.Count == 0)
            {
                continue;
            }

            for (int i = 0; i < edges.Count; i++)
            {
                // Written back into the stored chain, so EdgeGroups holds the resolved edges after
                // this call.
                edges[i] = edges[i].Resolve(mesh, vertices, faceNormals);
            }

            // distance is how far along the current edge the last point sits; it starts at a
            // resumed carry-over or at 0.
            float distance = PlaceStartPoint(mesh, points, edges[0], groupId, style, minHeight, carryOver, startFlags);
            if (points.Count > count)
            {
                revision++;
            }

            for (int j = 0; j < edges.Count; j++)
            {
                Edge edge = edges[j];
                float length = edge.DifferenceAsFloat();
                Vector32 direction = edge.DifferenceOffset();
                // Example: spacing 2 on a 5-long edge from distance 0 gives points at 2 and 4; 6
                // is not below 5, so distance becomes 4 - 5 = -1 and the next point lands 1 into
                // the following edge. spacing must be positive or this loop does not end.
                while (distance + spacing < length)
                {
                    distance += spacing;
                    Vector32 position = edge.FirstValue + distance * direction;
                    Vector32 transformed = mesh.TransformVertex(ref position);
                    // A point below minHeight is skipped but distance still advances, so later
                    // points keep their spacing. The test reads position after TransformVertex,
                    // which takes it by ref.
                    if (!(position.Z < minHeight))
                    {
                        SupportPoint point = new SupportPoint(model, transformed, edge.Offset, style, groupId, points.Count, new List<int>
                        {
                            edge.FirstSourceIndex,
                            edge.SecondSourceIndex
                        });
                        try
                        {
                            // If refinement throws a NullReferenceException, the catch rebuilds
                            // the unrefined point so the sample is still added.
                            if (refine)
                            {
                                point = RefineOnSurface(mesh, vertices, faceNormals, refineDistance, minLateral, ref edge, position, point);
                            }
                        }
                        catch (NullReferenceException)
                        {
                            point = new SupportPoint(model, transformed, edge.Offset, style, groupId, points.Count, new List<int>
                            {
                                edge.FirstSourceIndex,
                                edge.SecondSourceIndex
                            });
                        }

                        point.Revision = revision;
                        revision++;
                        points.Add(point);
                    }
                }

                distance -= length;
            }

            if (carryOver != null)
            {
                // Leaves the remainder at the chain's end vertex for a later chain starting there;
                // carryOver must be sized to the vertex count.
                carryOver[edges[edges.Count - 1].SecondIndex] = distance;
            }
        }
    }

    /// <summary>
    /// Returns where spacing starts on the first edge. An entry above negative infinity means a
    /// chain already reached this vertex, so its remainder is returned and no point is added;
    /// otherwise a point goes at the vertex if above minHeight and the entry becomes 0, so a later
    /// chain from there adds none. NaN also counts as unvisited.
    /// </summary>
    private float PlaceStartPoint(FoldableMesh mesh, List<SupportPoint> points, Edge edge, Guid groupId, LineStyle style, float minHeight, float[] carryOver, bool[] startFlags)
    {
        float result = 0f;
        if (carryOver != null && (float.NegativeInfinity < carryOver[edge.FirstIndex]))
        {
            result = carryOver[edge.FirstIndex];
        }
        else
        {
            if (startFlags != null && startFlags[edge.FirstIndex])
            {
                style = LineStyle.Anchor;
            }

            if (edge.FirstValue.Z > minHeight)
            {
                SupportPoint point = new SupportPoint(model, mesh.GetVertices()[edge.FirstIndex], edge.Offset, style, groupId, points.Count, new List<int>
                {
                    edge.FirstSourceIndex,
                    edge.SecondSourceIndex
                });
                point.Revision = 0;
                points.Add(point);
            }

            if (carryOver != null)
            {
                carryOver[edge.FirstIndex] = 0f;
            }
        }

        return result;
    }

    /// <summary>
    /// Moves a point off a sharp crease onto the lower-facing face, by distance across the edge: a
    /// direct target first, else a walk over triangles. Any failed check returns the original
    /// point.
    /// </summary>
    private SupportPoint RefineOnSurface(FoldableMesh mesh, Vector32[] vertices, Vector32[] faceNormals, float distance, float minLateral, ref Edge edge, Vector32 position, SupportPoint point)
    {
        if (mesh == null || point == null)
        {
            return point;
        }

        if (model == null)
        {
            return point;
        }

        Vector32 firstNormal = faceNormals[edge.FirstSourceIndex];
        Vector32 secondNormal = faceNormals[edge.SecondSourceIndex];
        Vector32 delta = edge.SecondValue - edge.FirstValue;
        // Creases whose face normals are at most 80 degrees apart are left as they are.
        if (MathUtil.AngleBetweenRef(ref firstNormal, ref secondNormal) <= 80f)
        {
            return point;
        }

        Vector32 lowerNormal = firstNormal;
        int triangle = edge.FirstSourceIndex;
        // The face whose normal has the smaller Z, so faces more downward, is the one moved onto.
        if (secondNormal.Z < firstNormal.Z)
        {
            lowerNormal = secondNormal;
            triangle = edge.SecondSourceIndex;
        }

        // Perpendicular to both the edge and the face normal, so it lies in the face; the sign
        // test below turns it towards the face's opposite vertex.
        Vector32 across = Vector32.Cross(delta.Normalized(), lowerNormal);
        int opposite = mesh.GetTriangles()[triangle].GetOppositeVertex(edge.FirstIndex, edge.SecondIndex);
        delta = mesh.GetWorldVertexAt(opposite) - position;
        if (Vector32.Dot(delta.Normalized(), across) < 0f)
        {
            across = -1f * across;
        }

        Vector32 target = position + across * distance;
        delta = Intersections.ClosestPointOnTriangle(mesh.GetFaceVertices(triangle), lowerNormal, target) - target;
        // A gap under a tenth of distance means target is on the face (distance 1 accepts under
        // 0.1); the move is then used only if its XY length exceeds half of minLateral.
        if (delta.Length() < distance / 10f)
        {
            delta = target - position;
            if (delta.ToXY().Length() > minLateral / 2f)
            {
                point = new SupportPoint(model, mesh.TransformVertex(ref target), mesh.GetTriangles()[triangle].Normal, point.PointType, point.Id, point.Index, new List<int>
                {
                    triangle
                });
            }
        }
        else
        {
            int steps = 0;
            Vector32 cornerA = mesh.GetWorldVertexAt(mesh.GetTriangles()[triangle].Indices.A);
            Vector32 cornerB = mesh.GetWorldVertexAt(mesh.GetTriangles()[triangle].Indices.B);
            Vector32 cornerC = mesh.GetWorldVertexAt(mesh.GetTriangles()[triangle].Indices.C);
            Vector32 current = position;
            Intersection hit = default(Intersection);
            float travelled = 0f;
            float lateral = 0f;
            int edgeIndex = mesh.GetTriangles()[triangle].GetEdgeIndex(edge.FirstIndex, edge.SecondIndex);
            int currentTriangle = triangle;
            // At most 20 triangles are crossed; a miss, a crossing without exactly one valid
            // neighbour, or a bend over 30 degrees also ends the walk with the point unchanged.
            while (steps < 20)
            {
                hit = mesh.GetTriangles()[currentTriangle].ComputeIntersection(current, edgeIndex, across.ToXY(), cornerA, cornerB, cornerC, mesh.GetVertexTriangles());
                if (!hit.Hit)
                {
                    break;
                }

                travelled += (hit.Start - hit.Point).Length();
                lateral += (hit.Start - hit.Point).ToXY().Length();
                steps++;
                if (travelled >= distance)
                {
                    // hit.Start - hit.Point points back along the step, so the overshoot is taken
                    // back: distance 1 with travelled 1.3 moves the landing 0.3 back.
                    float overshoot = travelled - distance;
                    Vector32 landing = hit.Point;
                    if (overshoot > 0.001f)
                    {
                        Vector32 temp = (hit.Start - hit.Point).Normalized();
                        landing += overshoot * temp;
                    }

                    // Kept only if the summed horizontal length is at least half of distance.
                    if (!(lateral < 0.5 * distance))
                    {
                        point = new SupportPoint(model, mesh.TransformVertex(ref landing), mesh.GetTriangles()[currentTriangle].Normal, point.PointType, point.Id, point.Index, new List<int>
                        {
                            currentTriangle
                        });
                    }

                    break;
                }

                if (hit.Triangles.Length != 1 || hit.Triangles[0] < 0)
                {
                    break;
                }

                current = hit.Point;
                int previousTriangle = currentTriangle;
                currentTriangle = hit.Triangles[0];
                // The side of the new triangle shared with the one just left, where the next
                // intersection search starts.
                edgeIndex = mesh.GetTriangles()[currentTriangle].GetNeighborSlot(previousTriangle);
                Vector32 currentFace = mesh.GetTransformedVertex(currentTriangle);
                Vector32 previousFace = mesh.GetTransformedVertex(previousTriangle);
                if (MathUtil.AngleBetween(currentFace, previousFace) > 30f)
                {
                    break;
                }

                cornerA = mesh.GetWorldVertexAt(mesh.GetTriangles()[currentTriangle].Indices.A);
                cornerB = mesh.GetWorldVertexAt(mesh.GetTriangles()[currentTriangle].Indices.B);
                cornerC = mesh.GetWorldVertexAt(mesh.GetTriangles()[currentTriangle].Indices.C);
            }
        }

        return point;
    }
}
