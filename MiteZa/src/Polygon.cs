/*
 * Models one closed outline lying in a plane at a fixed elevation: a vertex list plus cached
 * bounding box, orientation flag, area, and optional polar and mesh forms. Both constructors fill
 * these caches and, when ForceClockwise is set, reverse a counter-clockwise outline. FlipWinding,
 * Scale and CloneWithOffset keep the caches and parallel lists aligned as the vertices change,
 * while the Recompute methods refresh them after direct edits to Vertices. AssignContained and
 * AssignContaining sort candidate polygons into related lists using bounding-box overlap, shared
 * mesh triangles, a short walk over neighbouring FoldableMesh triangles and, for holes, a shape
 * classification. The connected triangle indices must be set on this polygon and on every
 * overlapping candidate before either Assign method runs.
 */
#nullable disable
using System;
using System.Collections.Generic;
using SkiaSharp;
using System.Linq;

/// <summary>
/// Represents a closed polygon at a given elevation.
/// </summary>
public sealed class Polygon
{
    /// <summary>
    /// Points that are involved in this polygon.
    /// </summary>
    public System.Collections.Generic.List<Point2D> Vertices;
    /// <summary>
    /// Bounding box max.
    /// </summary>
    public Point2D MaxBounds;
    /// <summary>
    /// Bounding box min.
    /// </summary>
    public Point2D MinBounds;
    /// <summary>
    /// Null until BuildPolarVertices runs; afterwards each entry is at the same index as its
    /// vertex, and ReverseVertices keeps that alignment.
    /// </summary>
    public System.Collections.Generic.List<DoublePair> PolarVertices;
    /// <summary>
    /// Per-component largest polar pair, seeded with Double.MinValue by BuildPolarVertices.
    /// </summary>
    public DoublePair MaxPolar;
    /// <summary>
    /// Per-component smallest polar pair, seeded with Double.MaxValue by BuildPolarVertices.
    /// </summary>
    public DoublePair MinPolar;
    /// <summary>
    /// Matched against PrintSession.Models by IsVisible; the second constructor copies it from the
    /// source and CloneWithOffset replaces it.
    /// </summary>
    public System.Guid Id;
    /// <summary>
    /// IsInside(Polygon) returns false for polygons with different walk indices, so this value
    /// gates every relation search.
    /// </summary>
    public int WalkIndex;
    public bool Marked;
    private bool isCounterClockwise;
    /// <summary>
    /// Height of the plane the polygon lies in.
    /// </summary>
    public double Elevation;
    public int Priority;
    public bool ForceClockwise;
    public bool IsHole;
    public double Z => Elevation;
    public bool IsClosed => IsHole;
    public bool IsCurve => ForceClockwise;
    /// <summary>
    /// Whether the model this polygon was cut from (Id) is shown; a polygon of an object that is
    /// not a model (a linked copy) counts as shown.
    /// </summary>
    public bool IsVisible => PrintSession.Models.Find(m => m.Id == Id)?.IsVisible ?? true;
    /// <summary>
    /// Mesh triangle indices this polygon touches; CollectRelated ignores negative entries and
    /// dereferences this set without a null check, so it must be set before AssignContained or
    /// AssignContaining.
    /// </summary>
    private System.Collections.Generic.HashSet<int> connectedIndices;
    private System.Collections.Generic.List<Polygon> containedPolygons;
    private System.Collections.Generic.List<Polygon> containingPolygons;
    private bool processed;
    private bool triangulated;
    private bool simple;
    private bool convex;
    private bool degenerate;
    private bool fixedPolygon;
    private bool selected;
    private double area;
    private float lineWidth = 1.0f;
    private float tolerance = -1.0f;
    private System.Collections.Generic.List<Vector32> meshPoints;
    private float padding;
    private System.Guid parentId;
    /// <summary>
    /// Stays -1 until RecomputePerimeter or SetPerimeter assigns it.
    /// </summary>
    private double perimeter = -1;
    /// <summary>
    /// The list is stored by reference, not copied, so the FlipWinding below reverses the caller's
    /// list in place. PolarVertices and mesh points stay null.
    /// </summary>
    public Polygon(System.Collections.Generic.List<Point2D> vertices, double elevation, int walkIndex, bool forceClockwise, int priority, bool isHole, System.Guid id, System.Guid parentId, float padding)
    {
        WalkIndex = walkIndex;
        Vertices = vertices;
        ForceClockwise = forceClockwise;
        Id = id;
        IsHole = isHole;
        Elevation = elevation;
        SetPadding(padding);
        Priority = priority;
        SetParentId(parentId);

        // Get the area, signed to check for clockwise orientation (explained on Wikipedia's Orientation of Simple Polygon)
        double signedArea = 0.0D;
        // Seeding the minimum with Double.MaxValue and the maximum with Double.MinValue lets the
        // first vertex replace both; with no vertices the bounds stay inverted.
        MinBounds = new Point2D(Double.MaxValue);
        MaxBounds = new Point2D(Double.MinValue);
        for (int i = 0; i < vertices.Count; i++)
        {
            // The last vertex pairs with the first, so the closing edge is included in the area
            // sum.
            int next = i + 1;
            if (i == vertices.Count - 1)
            {
                next = 0;
            }
            MinBounds.VectorX = System.Math.Min(vertices[i].VectorX, MinBounds.VectorX);
            MinBounds.VectorY = System.Math.Min(vertices[i].VectorY, MinBounds.VectorY);
            MaxBounds.VectorX = System.Math.Max(vertices[i].VectorX, MaxBounds.VectorX);
            MaxBounds.VectorY = System.Math.Max(vertices[i].VectorY, MaxBounds.VectorY);
            // Shoelace term for one edge; the full sum is twice the signed area. For the square
            // (0,0),(1,0),(1,1),(0,1) the terms are 0, 1, 1, 0, giving 2.
            signedArea += vertices[i].VectorX * vertices[next].VectorY - vertices[next].VectorX * vertices[i].VectorY;
        }
        // A positive sum means counter-clockwise; the square example gives 2, so area 1. A zero
        // sum from an empty, single-point or collinear list leaves the flag false, so that polygon
        // reports clockwise.
        SetCounterClockwise(signedArea > 0);
        SetArea(System.Math.Abs(signedArea) / 2.0D);
        // Reversal happens only after area and bounds are stored; neither changes when the vertex
        // order is reversed.
        if (forceClockwise)
        {
            if (IsCounterClockwise())
            {
                // Invert
                FlipWinding();
            }
        }
    }

    /// <summary>
    /// Creates a polygon with new vertices and the settings of another polygon.
    /// </summary>
    /// <param name="vertices">Points</param>
    /// <param name="source">The other polygon.</param>
    public Polygon(System.Collections.Generic.List<Point2D> vertices, Polygon source)
    {
        Id = source.Id;
        WalkIndex = source.WalkIndex;
        SetParentId(source.GetParentId());
        Vertices = vertices;
        // Must follow the Vertices assignment, since it reads Vertices to set orientation, bounds
        // and area. PolarVertices and mesh points are not carried over from the source.
        RecomputeAll();
        ForceClockwise = source.ForceClockwise;
        IsHole = source.IsHole;
        Elevation = source.Elevation;
        Priority = source.Priority;
        SetPadding(source.GetPadding());
        SetTolerance(source.GetTolerance());
        SetLineWidth(source.GetLineWidth());

        // Invert if necessary
        if (ForceClockwise)
        {
            // The flag was just recomputed from the new vertices, so the flip depends on their
            // winding, not on the source's.
            if (IsCounterClockwise())
            {
                // Invert the points
                FlipWinding();
            }
        }
    }
    public static System.Diagnostics.Stopwatch BuildTimer = new System.Diagnostics.Stopwatch();
    public static System.Diagnostics.Stopwatch SortTimer = new System.Diagnostics.Stopwatch();
    public static System.Diagnostics.Stopwatch ClassifyTimer = new System.Diagnostics.Stopwatch();
    public static System.Diagnostics.Stopwatch DrawTimer = new System.Diagnostics.Stopwatch();

    public bool IsCounterClockwise()
    {
        return isCounterClockwise;
    }        

    public void SetCounterClockwise(bool value)
    {
        isCounterClockwise = value;
    }

    /// <summary>
    /// Any polygon not flagged counter-clockwise counts as clockwise, including degenerate ones.
    /// </summary>
    public bool IsClockwise()
    {
        return !IsCounterClockwise();
    }

    public bool IsNotHole()
    {
        return !IsHole;
    }

    public System.Collections.Generic.HashSet<int> GetConnectedIndices()
    {
        return connectedIndices;
    }

    public void SetConnectedIndices(System.Collections.Generic.HashSet<int> value)
    {
        connectedIndices = value;
    }

    public System.Collections.Generic.List<Polygon> GetContainedPolygons()
    {
        return containedPolygons;
    }

    public void SetContainedPolygons(System.Collections.Generic.List<Polygon> value)
    {
        containedPolygons = value;
    }

    public System.Collections.Generic.List<Polygon> GetContainingPolygons()
    {
        return containingPolygons;
    }

    public void SetContainingPolygons(System.Collections.Generic.List<Polygon> value)
    {
        containingPolygons = value;
    }

    public bool IsProcessed()
    {
        return processed;
    }

    public void SetProcessed(bool value)
    {
        processed = value;
    }

    public bool IsTriangulated()
    {
        return triangulated;
    }

    public void SetTriangulated(bool value)
    {
        triangulated = value;
    }

    public bool IsSimple()
    {
        return simple;
    }

    public void SetSimple(bool value)
    {
        simple = value;
    }

    public bool IsConvex()
    {
        return convex;
    }

    public void SetConvex(bool value)
    {
        convex = value;
    }

    public bool IsDegenerate()
    {
        return degenerate;
    }

    public void SetDegenerate(bool value)
    {
        degenerate = value;
    }

    public bool IsFixed()
    {
        return fixedPolygon;
    }

    public void SetFixed(bool value)
    {
        fixedPolygon = value;
    }

    public bool IsSelected()
    {
        return selected;
    }

    public void SetSelected(bool value)
    {
        selected = value;
    }
    public double GetArea()
    {
        return area;
    }

    public void SetArea(double value)
    {
        area = value;
    }
    public float GetLineWidth()
    {
        return lineWidth;
    }

    public void SetLineWidth(float value)
    {
        lineWidth = value;
    }
    public float GetTolerance()
    {
        return tolerance;
    }

    public void SetTolerance(float value)
    {
        tolerance = value;
    }

    public System.Collections.Generic.List<Vector32> GetMeshPoints()
    {
        return meshPoints;
    }

    public void SetMeshPoints(System.Collections.Generic.List<Vector32> value)
    {
        meshPoints = value;
    }
    public float GetPadding()
    {
        return padding;
    }

    public void SetPadding(float value)
    {
        padding = value;
    }
    public System.Guid GetParentId()
    {
        return parentId;
    }

    public void SetParentId(System.Guid value)
    {
        parentId = value;
    }


    public double GetPerimeter()
    {
        return perimeter;
    }
    public void SetPerimeter(double value)
    {
        perimeter = value;
    }

    /// <summary>
    /// Bounds and vertices are shifted by the offset; orientation, area and the other settings
    /// carry over unchanged through MemberwiseClone.
    /// </summary>
    public Polygon CloneWithOffset(System.Guid id, Point2D offset)
    {
        // MemberwiseClone copies references. Every list that must not be shared with the source is
        // replaced below.
        Polygon clone = (Polygon)MemberwiseClone();
        clone.Id = id;
        clone.MinBounds = MinBounds + offset;
        clone.MaxBounds = MaxBounds + offset;
        clone.Vertices = new System.Collections.Generic.List<Point2D>(Vertices.Count);
        // The clone starts with no connected indices, so SetConnectedIndices must be called on it
        // before either Assign method.
        clone.SetConnectedIndices(null);
        clone.SetContainedPolygons(new System.Collections.Generic.List<Polygon>());
        clone.SetContainingPolygons(new System.Collections.Generic.List<Polygon>());
        for (int i = 0; i < Vertices.Count; i++)
        {
            clone.Vertices.Add(Vertices[i] + offset);
        }
        // Polar data is rebuilt rather than shifted, because a translation changes every vertex's
        // distance and angle from the origin.
        if (PolarVertices != null)
        {
            clone.BuildPolarVertices();
        }
        if (GetMeshPoints() != null)
        {
            // The clone gets its own list holding the same mesh points; they are not moved by the
            // offset.
            clone.SetMeshPoints(new System.Collections.Generic.List<Vector32>(GetMeshPoints().Count));
            for (int j = 0; j < GetMeshPoints().Count; j++)
            {
                clone.GetMeshPoints().Add(GetMeshPoints()[j]);
            }
        }
        return clone;
    }

    /// <summary>
    /// Call after editing Vertices directly. Perimeter and polar vertices are not refreshed here.
    /// </summary>
    public void RecomputeAll()
    {
        RecomputeOrientation();
        RecomputeBounds();
        RecomputeArea();
    }

    public void RecomputeOrientation()
    {
        SetCounterClockwise(GeometryHelpers.IsCounterClockwise(Vertices));
    }

    public void RecomputeArea()
    {
        SetArea(System.Math.Abs(GeometryHelpers.ComputeSignedArea(Vertices)));
    }

    public void RecomputePerimeter()
    {
        SetPerimeter(GeometryHelpers.ComputePerimeter(Vertices));
    }

    public void RecomputeBounds()
    {
        MinBounds = new Point2D(Double.MaxValue);
        MaxBounds = new Point2D(Double.MinValue);
        for (int i = 0; i < Vertices.Count; i++)
        {
            MinBounds.VectorX = System.Math.Min(Vertices[i].VectorX, MinBounds.VectorX);
            MinBounds.VectorY = System.Math.Min(Vertices[i].VectorY, MinBounds.VectorY);
            MaxBounds.VectorX = System.Math.Max(Vertices[i].VectorX, MaxBounds.VectorX);
            MaxBounds.VectorY = System.Math.Max(Vertices[i].VectorY, MaxBounds.VectorY);
        }
    }

    public void BuildPolarVertices()
    {
        PolarVertices = new System.Collections.Generic.List<DoublePair>(Vertices.Count);
        MinPolar = new DoublePair(System.Double.MaxValue);
        MaxPolar = new DoublePair(System.Double.MinValue);
        foreach (Point2D vertex in Vertices)
        {
            // Each vertex becomes its Length() and its Atan2 angle, which lies in (-π, π]; for
            // example a vertex at (0,2) gets angle π/2.
            DoublePair polar = new DoublePair(vertex.Length(), System.Math.Atan2(vertex.VectorY, vertex.VectorX));
            // Min and max are tracked through DoublePair.Min and Max, so the extremes of length
            // and angle may come from different vertices.
            MinPolar = DoublePair.Min(MinPolar, polar);
            MaxPolar = DoublePair.Max(MaxPolar, polar);
            PolarVertices.Add(polar);
        }
    }

    /// <summary>
    /// Lifts each vertex to 3D using Elevation as the third component, then transforms it by the
    /// matrix. The result is a new list in vertex order and is not stored in meshPoints.
    /// </summary>
    public System.Collections.Generic.List<Vector32> ToMeshPoints(ref Matrix42 transform)
    {
        System.Collections.Generic.List<Vector32> result = new System.Collections.Generic.List<Vector32>(Vertices.Count);
        foreach (Point2D vertex in Vertices)
        {
            Vector32 point = new Vector32(vertex, Elevation);
            Vector32 transformed;
            Vector32.Transform(ref point, ref transform, out transformed);
            result.Add(transformed);
        }
        return result;
    }

    /// <summary>
    /// Despite the name, only overlap of the two bounding boxes is tested, and boxes that merely
    /// touch at an edge count. CollectRelated calls it as other.IsInside(this).
    /// </summary>
    public bool IsInside(Polygon other)
    {
        if (WalkIndex != other.WalkIndex)
        {
            // Not on the same walk
            return false;
        }
        // Bounding box test
        if (other.MinBounds.VectorX > MaxBounds.VectorX || MinBounds.VectorX > other.MaxBounds.VectorX || MinBounds.VectorY > other.MaxBounds.VectorY || other.MinBounds.VectorY > MaxBounds.VectorY)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Same inclusive box-overlap test against an arbitrary box given by its corners.
    /// </summary>
    public bool IsInside(Point2D boxMin, Point2D boxMax)
    {
        // Bounding box test
        if (boxMin.VectorX > MaxBounds.VectorX || MinBounds.VectorX > boxMax.VectorX || MinBounds.VectorY > boxMax.VectorY || boxMin.VectorY > MaxBounds.VectorY)
        {
            return false;
        }
        return true;
    }

    public bool ContainsPoint(Point2D point)
    {
        // Quick bounding box test
        if (point.VectorX < MinBounds.VectorX || point.VectorX > MaxBounds.VectorX || point.VectorY > MaxBounds.VectorY || point.VectorY < MinBounds.VectorY)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Inverts points in a polygon.
    /// </summary>
    public void FlipWinding()
    {
        // Toggling the flag together with the reversal keeps isCounterClockwise correct without
        // rescanning the vertices.
        SetCounterClockwise(!IsCounterClockwise());
        ReverseVertices();
    }

    private void ReverseVertices()
    {
        // Mesh points and polar vertices are reversed too, so index i still refers to the same
        // vertex in every list.
        Vertices.Reverse();
        if (GetMeshPoints() != null)
        {
            GetMeshPoints().Reverse();
        }
        if (PolarVertices != null)
        {
            PolarVertices.Reverse();
        }
    }
    /// <summary>
    /// Move point values along their x and y directions.
    /// </summary>
    /// <param name="scaleX">X multiplier</param>
    /// <param name="scaleY">Y multiplier</param>
    public void Scale(double scaleX, double scaleY)
    {
        // Bounds are rebuilt in the same pass as the scaling, so they match the scaled vertices
        // when the loop ends.
        MinBounds = new Point2D(Double.MaxValue);
        MaxBounds = new Point2D(Double.MinValue);
        for (int i = 0; i < Vertices.Count; i++)
        {
            Point2D scaled = new Point2D(Vertices[i].VectorX * scaleX, Vertices[i].VectorY * scaleY);
            MinBounds.VectorX = System.Math.Min(scaled.VectorX, MinBounds.VectorX);
            MinBounds.VectorY = System.Math.Min(scaled.VectorY, MinBounds.VectorY);
            MaxBounds.VectorX = System.Math.Max(scaled.VectorX, MaxBounds.VectorX);
            MaxBounds.VectorY = System.Math.Max(scaled.VectorY, MaxBounds.VectorY);
            Vertices[i] = scaled;
        }

        // Reverse orientation if negative value
        if (scaleX * scaleY < 0.0D)
        {
            ReverseVertices();
        }
    }

    /// <summary>
    /// Gets the barycenter of the polygon in the plane.
    /// </summary>
    /// <returns>The barycenter of the polygon in the plane.</returns>
    public Point2D GetCentroid()
    {
        return GetCentroid3D().ToPoint2D();
    }

    /// <summary>
    /// Gets the barycenter of this polygon in 3D space. The z-axis of the resulting point
    /// is the elevation of the polygon.
    /// </summary>
    /// <returns>The barycenter of this polygon in 3D space</returns>
    public Point3D GetCentroid3D()
    {
        // An empty polygon returns Point3D.Zero instead of averaging an empty sequence.
        if (Vertices.Count == 0)
        {
            return Point3D.Zero;
        }
        // This is the plain mean of the vertices, not the area centroid, so repeated or densely
        // spaced vertices pull it toward themselves. For example, the square
        // (0,0),(2,0),(2,2),(0,2) gives (1,1,Elevation).
        double averageX = Vertices.Average(vertex => vertex.VectorX);
        double averageY = Vertices.Average(vertex => vertex.VectorY);

        Point3D result = new Point3D(averageX, averageY, Elevation);
        return result;
    }

    public void DrawOutline(int layer, float offsetX, SkiaSharp.SKColor? color, bool emphasize)
    {
        double zOffset = 0.0D;
        // Blue marks counter-clockwise outlines and red marks clockwise ones; a supplied color
        // overrides both.
        SkiaSharp.SKColor lineColor = SkiaSharp.SKColors.Blue;
        if (IsClockwise())
        {
            lineColor = SkiaSharp.SKColors.Red;
        }
        if (color != null)
        {
            lineColor = (SkiaSharp.SKColor)color;
        }
        for (int i = 0; i < Vertices.Count; i++)
        {
            // Wrapping to 0 draws the closing edge from the last vertex back to the first.
            int next = i == Vertices.Count - 1 ? 0 : i + 1;
            Vector32 start = CoreExtensions.ToFloat(new Point3D(Vertices[i].VectorX + offsetX, Vertices[i].VectorY, Elevation + zOffset));
            Vector32 end = CoreExtensions.ToFloat(new Point3D(Vertices[next].VectorX + offsetX, Vertices[next].VectorY, Elevation + zOffset));
            DebugDraw.AddPrimitive(new DimensionLine(start, end, lineColor, null, 1, false, false));
        }
    }

    public void AssignContained(System.Collections.Generic.List<Polygon> candidates, FoldableMesh mesh, Point3D[] meshVertices)
    {
        // The false flag makes the neighbour walk in CollectRelated move to lower triangles.
        SetContainedPolygons(CollectRelated(candidates, mesh, meshVertices, false));
    }

    public void AssignContaining(System.Collections.Generic.List<Polygon> candidates, FoldableMesh mesh, Point3D[] meshVertices)
    {
        // The true flag makes the neighbour walk in CollectRelated move to higher triangles.
        SetContainingPolygons(CollectRelated(candidates, mesh, meshVertices, true));
    }
        
    /// <summary>
    /// Candidates are matched in three stages: a shared triangle, then a walk from this polygon's
    /// triangles to a candidate's triangle, then shape classification when this polygon is a hole.
    /// Results keep that stage order, and candidates unmatched by every stage are dropped.
    /// </summary>
    private System.Collections.Generic.List<Polygon> CollectRelated(System.Collections.Generic.List<Polygon> candidates, FoldableMesh mesh, Point3D[] meshVertices, bool upward)
    {
        // Convert the list of polygons into a list of polygons that can be counted as containing or contained polygons for this polygon
        System.Collections.Generic.List<Polygon> related = new System.Collections.Generic.List<Polygon>();
        if (candidates.Count == 0)
        {
            return related;
        }

        // The first candidate's elevation is used as the level for all candidates, so the list is
        // assumed to lie on one plane.
        float elevation = (float)candidates.First().Elevation;
        // Keeps only candidates on the same walk whose bounding box overlaps this one.
        System.Collections.Generic.List<Polygon> overlapping = candidates.Where(other => other.IsInside(this)).ToList();
        System.Collections.Generic.List<Polygon> remaining = new System.Collections.Generic.List<Polygon>();
        int index;
        foreach (Polygon candidate in overlapping)
        {
            bool shared = false;
            foreach (int connected in candidate.GetConnectedIndices())
            {
                index = connected;
                if (index >= 0)
                {
                    // A shared non-negative triangle index is enough to relate a candidate without
                    // walking the mesh.
                    if (GetConnectedIndices().Contains(index))
                    {
                        shared = true;
                        break;
                    }
                }
            }
            if (shared)
            {
                related.Add(candidate);
            }
            else
            {
                remaining.Add(candidate);
            }
        }

        foreach (int connected in GetConnectedIndices())
        {
            int triangleIndex = connected;
            if (triangleIndex >= 0)
            {
                if (remaining.Count == 0)
                {
                    // All discovered
                    break;
                }
                Point3D[] triangle = new Point3D[]
                {
                    meshVertices[mesh.GetTriangles()[triangleIndex].VertexIndices[0]],
                    meshVertices[mesh.GetTriangles()[triangleIndex].VertexIndices[1]],
                    meshVertices[mesh.GetTriangles()[triangleIndex].VertexIndices[2]]
                };
                var maxZ = triangle.Max(vertex => vertex.VectorZ);
                var minZ = triangle.Min(vertex => vertex.VectorZ);
                // A triangle that crosses the candidates' level cannot start a walk toward it, so
                // it is skipped.
                if (maxZ > elevation && minZ < elevation)
                {
                    continue;
                }
                int found = -1;
                int current = triangleIndex;
                // The walk takes at most ten steps. At each step it moves to the neighbour
                // reaching furthest in the chosen direction, but it stops early at the first
                // neighbour already past the level.
                for (int iteration = 0; iteration < 10; iteration++)
                {
                    double highest = -float.MaxValue;
                    double lowest = float.MaxValue;
                    int next = -1;
                    for (int side = 0; side < 3; side++)
                    {
                        index = mesh.GetTriangles()[current].Neighbors[side];
                        if (index >= 0)
                        {
                            Point3D[] neighbor = new Point3D[]
                            {
                                meshVertices[mesh.GetTriangles()[index].VertexIndices[0]],
                                meshVertices[mesh.GetTriangles()[index].VertexIndices[1]],
                                meshVertices[mesh.GetTriangles()[index].VertexIndices[2]]
                            };
                            if (upward)
                            {
                                var neighborMaxZ = neighbor.Max(vertex => vertex.VectorZ);
                                // The best neighbour is remembered so the walk can continue from
                                // it when no neighbour passes the level yet.
                                if (neighborMaxZ > highest)
                                {
                                    next = index;
                                    highest = neighborMaxZ;
                                }
                                // The first neighbour past the level wins, even if a later side
                                // reaches higher. For a level of 5, sides with max Z 4.5 and then
                                // 6 end the walk at the second one. Setting iteration to 10
                                // together with the break leaves both loops.
                                if (neighborMaxZ > elevation)
                                {
                                    found = index;
                                    iteration = 10;
                                    break;
                                }
                            }
                            else
                            {
                                var neighborMinZ = neighbor.Min(vertex => vertex.VectorZ);
                                if (neighborMinZ < lowest)
                                {
                                    next = index;
                                    lowest = neighborMinZ;
                                }
                                if (neighborMinZ < elevation)
                                {
                                    found = index;
                                    iteration = 10;
                                    break;
                                }
                            }
                        }
                    }
                    // Every side is a mesh border (negative neighbour), so the walk cannot
                    // continue.
                    if (next < 0)
                    {
                        break;
                    }
                    current = next;
                }
                if (found == -1)
                {
                    continue;
                }
                // Only the first remaining candidate owning the found triangle is moved to
                // related, and it is removed so a later triangle cannot add it twice.
                for (index = 0; index < remaining.Count; index++)
                {
                    if (remaining[index].GetConnectedIndices().Contains(found))
                    {
                        related.Add(remaining[index]);
                        remaining.RemoveAt(index);
                        break;
                    }
                }
            }
        }

        if (remaining.Count == 0)
        {
            return related;
        }

        // Only a hole gets this last stage, and only hole candidates are considered in it.
        if (IsHole)
        {
            foreach (Polygon candidate in remaining)
            {
                if (candidate.IsHole)
                {
                    ContactKind contact = GeometryHelpers.ClassifyShapeRelation(candidate, this, false);
                    // Any of these five contact kinds relates the candidate; every other result
                    // leaves it out.
                    if (contact == ContactKind.Touching || contact == ContactKind.Inside || contact == ContactKind.Overlapping || contact == ContactKind.Containing || contact == ContactKind.Intersecting)
                    {
                        related.Add(candidate);
                    }
                }
            }
        }
        return related;
    }

    /// <summary>
    /// Checks whether another polygon overlaps this one on the same walk.
    /// </summary>
    private bool CanRelateTo(Polygon other)
    {
        if (other.IsInside(this))
        {
            return true;
        }
        return false;
    }
}
