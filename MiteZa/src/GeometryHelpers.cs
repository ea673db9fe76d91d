using System;
using System.Linq;
using ClipperLib;

/// <summary>
/// Routines for solving 2D geometry issues.
/// </summary>
internal sealed class GeometryHelpers
{
    /// <summary>Tests whether the point lies on the left side of all three triangle edges.</summary>
    public static bool IsPointInTriangle(ref Vector2 point, ref Vector2 first, ref Vector2 second, ref Vector2 third)
    {
        // The test is strict and assumes counter-clockwise corners. A point on an edge, or any
        // point of a clockwise triangle, returns false.
        if (!IsLeftOfEdge(ref first, ref second, ref point))
        {
            return false;
        }

        if (!IsLeftOfEdge(ref second, ref third, ref point))
        {
            return false;
        }

        if (!IsLeftOfEdge(ref third, ref first, ref point))
        {
            return false;
        }

        return true;

    }

    /// <summary>
    /// Tests whether the point lies on the left side of none of the three triangle edges.
    /// </summary>
    public static bool IsPointOutsideTriangle(ref Vector2D point, ref Vector2D first, ref Vector2D second, ref Vector2D third)
    {
        // Outside here means right of or on all three edges. A point beyond only one edge of a
        // counter-clockwise triangle returns false.
        if (IsLeftOfEdge(ref first, ref second, ref point))
        {
            return false;
        }

        if (IsLeftOfEdge(ref second, ref third, ref point))
        {
            return false;
        }

        if (IsLeftOfEdge(ref third, ref first, ref point))
        {
            return false;
        }

        return true;

    }

    /// <summary>
    /// Tests whether the point lies on the left side of none of the three triangle edges.
    /// </summary>
    public static bool IsPointOutsideTriangle(ref Vector2 point, ref Vector2 first, ref Vector2 second, ref Vector2 third)
    {
        if (IsLeftOfEdge(ref first, ref second, ref point))
        {
            return false;
        }

        if (IsLeftOfEdge(ref second, ref third, ref point))
        {
            return false;
        }

        if (IsLeftOfEdge(ref third, ref first, ref point))
        {
            return false;
        }

        return true;
    }


    /// <summary>
    /// Determines whether the point lies on the same side of all three triangle edges.
    /// </summary>
    public static bool HasConsistentWinding(Vector2 point, Vector2 first, Vector2 second, Vector2 third)
    {

        // Points exactly on an edge count as not left, so this can be true for points on the
        // boundary. It is true for a triangle of either winding.
        return (IsLeftOfEdge(first, second, point) == IsLeftOfEdge(second, third, point)) && (IsLeftOfEdge(third, first, point) == IsLeftOfEdge(second, third, point));
    }


    /// <summary>
    /// Gets the distance of the point from the line through the two line points.
    /// </summary>
    public static float PointLineDistance(Vector2 lineStart, Vector2 lineEnd, Vector2 point)
    {
        Vector2 direction = lineEnd - lineStart;
        // The cross product's magnitude is the parallelogram area, and dividing by the base length
        // gives the height. For example, a line from (0,0) to (4,0) and the point (1,3) give 12/4
        // = 3.
        float cross = Math.Abs(MathUtil.Cross(lineEnd - lineStart, point - lineStart));
        // A zero-length line divides by zero, which gives infinity or NaN rather than an
        // exception.
        return cross / direction.Length();
    }

    /// <summary>
    /// Computes the triangle corners moved inwards by the radius; returns false if they don't fit into the triangle.
    /// </summary>
    public static bool TryBuildRoundedTriangle(float radius, Vector2[] corners, bool shiftFirst, bool shiftSecond, bool shiftThird)
    {
        // A negative radius is rejected. A radius of 0 leaves the corners in place if they pass
        // the inside checks.
        if (radius < 0)
        {
            return false;
        }

        Vector2 f0, f1, f2;     //initial points
        Vector2 N0, N1, N2;     //unit directions of the sides of the triangle
        Vector2 n0, n1, n2;     //directions of the new corner points

        f0 = corners[0];
        f1 = corners[1];
        f2 = corners[2];

        N0 = (f1 - f0).Normalized();
        N1 = (f2 - f1).Normalized();
        N2 = (f0 - f2).Normalized();

        // N0 leaves f0 along one side, and -N2 leaves f0 along the other side. Their average
        // bisects the corner at f0, so the new point moves inward along that bisector.
        n0 = ((N0 - N2) * 0.5f).Normalized();
        n1 = ((N1 - N0) * 0.5f).Normalized();
        n2 = ((N2 - N1) * 0.5f).Normalized();

        float corner0, corner1, corner2;
        // This is half the interior angle at each corner, in radians.
        corner0 = 0.5f * MathUtil.AngleBetweenRad(N0, -N2);
        corner1 = 0.5f * MathUtil.AngleBetweenRad(N1, -N0);
        corner2 = 0.5f * MathUtil.AngleBetweenRad(N2, -N1);

        // A point at distance r/sin(half angle) along the bisector lies exactly r from both sides
        // of the corner. For example, a right angle gives half angle 45°, so r=1 moves the point
        // 1.414.
        Vector2 p0 = radius / (float)Math.Sin(corner0) * n0 + f0;
        Vector2 p1 = radius / (float)Math.Sin(corner1) * n1 + f1;
        Vector2 p2 = radius / (float)Math.Sin(corner2) * n2 + f2;

        bool inVo, inV1, inV2;
        bool offOo, offO1, offO2;

        // Each moved corner must still lie inside the triangle.
        inVo = HasConsistentWinding(p0, f0, f1, f2);
        inV1 = HasConsistentWinding(p1, f0, f1, f2);
        inV2 = HasConsistentWinding(p2, f0, f1, f2);

        // Each moved corner must also stay more than the radius away from the opposite side, or
        // the rounded corners would overlap.
        offOo = PointLineDistance(f1, f2, p0) > radius;
        offO1 = PointLineDistance(f0, f2, p1) > radius;
        offO2 = PointLineDistance(f1, f0, p2) > radius;

        if (inVo && inV1 && inV2 && offOo && offO1 && offO2)
        {
            // Only one shift applies: shiftFirst wins over shiftSecond, which wins over
            // shiftThird.
            if (shiftFirst)
            {
                if (PointLineDistance(p1, p0, p2) > radius)    //if distance greater than radius then continue
                {
                    // The two corners of one side slide along their adjacent sides by r/sin(full
                    // angle). This happens only after checking that the third point stays more
                    // than r from the line through them.
                    p0 = p0 + radius / (float)Math.Sin(corner0 * 2) * (-1f * N2);
                    p1 = p1 + radius / (float)Math.Sin(corner1 * 2) * N1;
                }
                else
                {
                    return false;
                }
            }
            else if (shiftSecond)
            {
                if (PointLineDistance(p1, p2, p0) > radius)    //if distance greater than radius then continue
                {
                    p1 = p1 + radius / (float)Math.Sin(corner1 * 2) * (-1f * N0);
                    p2 = p2 + radius / (float)Math.Sin(corner2 * 2) * N2;
                }
                else
                    return false;
            }
            else if (shiftThird)
            {
                if (PointLineDistance(p0, p2, p1) > radius)    //if distance greater than radius then continue
                {
                    p2 = p2 + radius / (float)Math.Sin(corner2 * 2) * (-1f * N1);
                    p0 = p0 + radius / (float)Math.Sin(corner0 * 2) * N0;
                }
                else
                    return false;
            }

            // The array is written only on success. On a false return the caller's corners are
            // left unchanged.
            corners[0] = p0;
            corners[1] = p1;
            corners[2] = p2;
            return true;
        }

        return false;
    }
    /// <summary>
    /// Orients the polygons so that outer contours and holes alternate in winding.
    /// </summary>
    public static void OrientPolygonsConsistently(System.Collections.Generic.List<System.Collections.Generic.List<Vector2>> polygons)
    {
        int d;
        int o;
        int t;
        // Flags are set for polygons at even nesting depth. Because the flip below reverses a
        // polygon whenever its flag differs from IsCounterClockwise, even-depth polygons end up
        // counter-clockwise and odd-depth ones clockwise.
        bool[] isClockWise = new bool[polygons.Count];

        o = 0;
        foreach (System.Collections.Generic.List<Vector2> polygon in polygons)
        {
            t = 0;
            foreach (System.Collections.Generic.List<Vector2> other in polygons)
            {
                // The comparison is by reference, so identical duplicate lists each count the
                // other as a container.
                if (other != polygon && IsContainedInPolygon(polygon, other))
                {
                    t++;
                }
            }

            // t is the number of other polygons that contain this one, which is its nesting depth.
            if (t % 2 == 0)
            {
                isClockWise[o] = true;
            }

            o++;
        }

        for (d = 0; d < polygons.Count; d++)
        {
            if ((isClockWise[d]) != (IsCounterClockwise(polygons[d])))
            {
                // The list is reversed in place, so the caller's polygons are modified.
                polygons[d].Reverse();
            }

        }
    }

    /// <summary>
    /// checking whether a polygon contains all the points of another polygon
    /// </summary>
    public static bool IsContainedInPolygon(System.Collections.Generic.List<Vector2> inner, System.Collections.Generic.List<Vector2> outer)
    {
        foreach (Vector2 point in inner)
        {
            // Only strictly inside ('i') counts. A single vertex on an edge or at a vertex of the
            // outer polygon makes the result false.
            if (ClassifyPointInPolygon(outer, point) == 'i')
            {
                continue;
            }

            return false;
        }
        // An empty inner list counts as contained.
        return true;
    }

    /// <summary>
    /// Moves all polygon points by the offset.
    /// </summary>
    public static System.Collections.Generic.List<Vector2> TranslatePolygon(System.Collections.Generic.List<Vector2> polygon, Vector2 offset)
    {
        System.Collections.Generic.List<Vector2>
            o = new System.Collections.Generic.List<Vector2>();

        foreach (Vector2 w in polygon)
        {
            o.Add(new Vector2(w.VectorX + offset.VectorX, w.VectorY + offset.VectorY));
        }

        return o;
    }

    /// <summary>
    /// gets polygon area
    /// </summary>
    public static double ComputeSignedArea(System.Collections.Generic.List<Vector2D> polygon)
    {
        double o = 0d;
        for (int t = 0; t < polygon.Count; t++)
        {
            int j = t + 1;

            if (t == polygon.Count - 1)
            {
                j = 0;
            }

            // This is the shoelace term. For example, the counter-clockwise unit square
            // (0,0),(1,0),(1,1),(0,1) sums to 2, giving an area of +1, and clockwise order gives
            // -1.
            o += polygon[t].VectorX * polygon[j].VectorY - polygon[j].VectorX * polygon[t].VectorY;
        }
        return o / 2;
    }
    /// <summary>
    /// gets polygon area
    /// </summary>
    public static double ComputeSignedArea(System.Collections.Generic.List<Vector2> polygon)
    {
        double o = 0;
        for (int t = 0; t < polygon.Count; t++)
        {
            int j = t + 1;

            if (t == polygon.Count - 1)
            {
                j = 0;
            }

            o += polygon[t].VectorX * polygon[j].VectorY - polygon[j].VectorX * polygon[t].VectorY;
        }
        return o / 2;
    }
    /// <summary>
    /// gets polygon area
    /// </summary>
    public static float ComputeArea(Vector2[] polygon)
    {
        // The result keeps the sign, so it is negative for clockwise polygons.
        float area = ComputeSignedAreaDoubled(polygon) / 2;
        return area;
    }
    /// <summary>
    /// gets twice the signed polygon area
    /// </summary>
    public static float ComputeSignedAreaDoubled(Vector2[] polygon)
    {
        float o = 0;
        for (int t = 0; t < polygon.Length; t++)
        {
            int j = t + 1;

            if (t == polygon.Length - 1)
            {
                j = 0;
            }

            o += polygon[t].VectorX * polygon[j].VectorY - polygon[j].VectorX * polygon[t].VectorY;
        }
        // This returns the doubled value, without halving.
        return (o);
    }


    /// <summary>
    /// gets the length of a closed line
    /// </summary>
    public static double ComputePerimeter(System.Collections.Generic.List<Vector2D> polygon)
    {
        double o = 0.0;

        for (int id = 0; id < polygon.Count; ++id)
        {
            // The modulo closes the loop with the edge from the last vertex back to the first.
            int index2 = (id + 1) % polygon.Count;
            double DX = polygon[index2].VectorX - polygon[id].VectorX;
            double dy = polygon[index2].VectorY - polygon[id].VectorY;
            o += Math.Sqrt(DX * DX + dy * dy);
        }
        return o;
    }

    /// <summary>
    /// Gets the average of the vertices - not necessarily centroid
    /// </summary>
    public static Vector2 ComputeCentroid(System.Collections.Generic.List<Vector2> polygon)
    {
        // Average throws on an empty list. The vertex mean shifts toward densely sampled parts of
        // the outline.
        float o = polygon.Average(p => p.VectorX);
        float per = polygon.Average(p => p.VectorY);

        return new Vector2(o, per);
    }

    /// <summary>
    /// Sets min and max to the vertices.
    /// </summary>
    public static void ComputeBounds(Vector2[] vertices, out Vector2 min, out Vector2 max)
    {
        // With no vertices, min stays at MaxValue and max stays at MinValue, so min exceeds max.
        min.X = float.MaxValue;
        min.Y = float.MaxValue;
        max.X = float.MinValue;
        max.Y = float.MinValue;
        for (int t = 0; t < vertices.Length; t++)
        {
            min.VectorX = Math.Min(min.VectorX, vertices[t].VectorX);
            min.VectorY = Math.Min(min.VectorY, vertices[t].VectorY);
            max.VectorX = Math.Max(max.VectorX, vertices[t].VectorX);
            max.VectorY = Math.Max(max.VectorY, vertices[t].VectorY);
        }
    }
    /// <summary>
    /// Create a line parallel to input polyline
    /// </summary>
    public static System.Collections.Generic.List<Vector2> OffsetPolygonVertices(System.Collections.Generic.List<Vector2> polygon, float offset)
    {
        System.Collections.Generic.List<Vector2> o = new System.Collections.Generic.List<Vector2>();
        for (int t = 0; t < polygon.Count; t++)
        {
            Vector2 prev, next;
            // Index t+1 requires at least two vertices.
            if (t == 0)
            {
                prev = polygon[polygon.Count - 1];
                next = polygon[t + 1];
            }
            else if (t == polygon.Count - 1)
            {
                prev = polygon[t - 1];
                next = polygon[0];
            }
            else
            {
                prev = polygon[t - 1];
                next = polygon[t + 1];
            }
            Vector2 v0 = (prev - polygon[t]).Normalized();
            Vector2 v1 = (next - polygon[t]).Normalized();
            // Half the angle between the edges at this vertex. Rotating v1 by it gives the corner
            // bisector.
            float angle = MathUtil.AngleBetween(v0, v1) / 2;
            // The point moves a fixed distance along the bisector, not offset/sin, so the edges do
            // not move by exactly offset at sharp corners.
            Vector2 point = Vector2.Multiply(CoreExtensions.Rotate(v1, angle).Normalized(), -1f * offset);
            Vector2 result = polygon[t] + point;
            o.Add(result);
        }
        return o;
    }

    /// <summary>
    /// Scales the polygon about the average of its vertices
    /// </summary>
    public static System.Collections.Generic.List<Vector2> ScalePolygonAboutCentroid(System.Collections.Generic.List<Vector2> polygon, float factor)
    {
        Vector2 centroyd = ComputeCentroid(polygon);
        System.Collections.Generic.List<Vector2> o = new System.Collections.Generic.List<Vector2>();
        for (int t = 0; t < polygon.Count; t++)
        {
            // A factor of 1 returns a copy, 0 collapses all points to the vertex mean, and a
            // negative factor mirrors through it.
            o.Add(((polygon[t] - centroyd) * factor) + centroyd);
        }

        return o;
    }
    /// <summary>
    /// Intersects the ray with the segment and interpolates the Z coordinate of the hit.
    /// </summary>
    public static LineIntersection IntersectRayWithSegment(Vector2 origin, Vector2 direction, Vector32 segmentStart, Vector32 segmentEnd)
    {
        LineIntersection w = new();
        Vector2 pos = segmentStart.ToVector2();
        Vector2 dir = segmentEnd.ToVector2() - segmentStart.ToVector2();

        float df = MathUtil.Cross(direction, dir);
        float rSqs = MathUtil.Cross(pos - origin, dir);
        float dr = MathUtil.Cross(pos - origin, direction);

        // Division by a zero df yields infinity or NaN without throwing. These values are only
        // used when df is nonzero.
        float num = rSqs / df;  // scalar
        float ratio = dr / df;  // scalar

        // Only the segment parameter is bounded to 0..1. The ray parameter num is not checked, so
        // hits behind the origin also count.
        if (df != 0 && ratio >= 0 && ratio <= 1)
        {
            w.Intersects = true;
            // Z is interpolated linearly along the segment. For example, ratio 0.25 between Z 0
            // and 8 gives 2.
            float li = segmentStart.VectorZ + ratio * (segmentEnd.VectorZ - segmentStart.VectorZ);    // position on the segment
            Vector2 sectV2 = origin + num * direction;        // intersection point
            w.Point = new Vector32(sectV2.VectorX, sectV2.VectorY, li);
            w.SegmentParameter = ratio;
            w.RayParameter = num;
        }
        else
        {
            w.Intersects = false;
        }
        return w;
    }

    /// <summary>
    /// Returns the parameter along the line where it meets the segment, or null if it doesn't.
    /// </summary>
    public static double? TryIntersectLineSegment(Vector2D origin, Vector2D direction, Vector2D segmentStart, Vector2D segmentEnd)
    {
        Vector2D pos = segmentStart;
        Vector2D dir = segmentEnd - segmentStart;

        double df = MathUtil.Cross(direction, dir);
        double rSqs = MathUtil.Cross(pos - origin, dir);
        double dr = MathUtil.Cross(pos - origin, direction);

        double num = rSqs / df;
        double ratio = dr / df;

        // Parallel or collinear lines have no single crossing, so they return null.
        if (df == 0 && dr == 0)
        {
            // lines are colinear
            return null;
        }
        if (df == 0 && dr != 0)
        {
            // lines are parallel
            return null;
        }
        // The result is the parameter along direction, so it is a true distance only when
        // direction has unit length.
        double width = num;

        if (ratio >= 0 && ratio <= 1)
        {
            return width;
        }
        return null;
    }

    /// <summary>
    /// 2D closest point on segment(start,end) to the point: start-end is nonzero segment.
    /// </summary>
    public static Vector2 ClosestPointOnSegment(Vector2 start, Vector2 end, Vector2 point)
    {
        Vector2 direction = end - start;
        // This projects onto the segment as a fraction of its length, clamped to the endpoints. A
        // zero-length segment gives NaN.
        float diff = Vector2.Dot(point - start, direction) / Vector2.Dot(direction, direction);
        diff = Math.Max(diff, 0);
        diff = Math.Min(diff, 1);
        return start + direction * diff;
    }

    /// <summary>
    /// 2D closest point on segment(start,end) to the point: start-end is nonzero segment.
    /// </summary>
    public static Vector2D ClosestPointOnSegment(Vector2D start, Vector2D end, Vector2D point)
    {
        Vector2D direction = end - start;
        double diff = Vector2D.Dot(point - start, direction) / Vector2D.Dot(direction, direction);
        diff = Math.Max(diff, 0);
        diff = Math.Min(diff, 1);
        return start + direction * diff;
    }

    /// <summary>
    /// Squared minimum distance from the point to segment(start,end): start-end is nonzero segment.
    /// </summary>
    public static float DistanceToSegment(Vector2 start, Vector2 end, Vector2 point) => (ClosestPointOnSegment(start, end, point) - point).LengthSquared();

    /// <summary>
    /// Minimum distance from the point to segment(start,end): start-end is nonzero segment.
    /// </summary>
    public static float DistanceToSegmentByRef(ref Vector2 start, ref Vector2 end, ref Vector2 point)
    {
        float t;
        Vector2 w = end - start;
        Vector2 toPoint = point - start;
        Vector2.Dot(ref toPoint, ref w, out var result);
        Vector2.Dot(ref w, ref w, out var result2);
        t = result / result2;
        t = MathUtil.Clamp(t, 0, 1);
        // This returns the true, non-squared length.
        return (start + (w) * t - point).Length();
    }
    /// <summary>
    /// Squared minimum distance from the point to segment(start,end), with the closest point: start-end is nonzero segment.
    /// </summary>
    public static float DistanceToSegmentWithPoint(ref Vector2 start, ref Vector2 end, ref Vector2 point, out Vector2 closest)
    {
        float w;
        Vector2 direction = end - start;
        Vector2 by = point - start;
        Vector2.Dot(ref by, ref direction, out var result);
        Vector2.Dot(ref direction, ref direction, out var result2);
        w = result / result2;
        w = MathUtil.Clamp(w, 0, 1);
        closest = start + direction * w;
        // This is squared. Callers take the square root themselves.
        return (closest - point).LengthSquared();
    }

    /// <summary>
    /// Returns the first intersection of the segment with the polygon edges, or the default vector if there is none.
    /// </summary>
    public static Vector2 FindFirstSegmentIntersection(ref PointPair3 segment, Vector2[] polygon)
    {
        Vector2 o = segment.first.ToVector2();
        Vector2 s = segment.second.ToVector2();

        for (int t = 0; t < polygon.Length; t++)
        {
            int c = (t + 1) % polygon.Length;

            SegmentIntersection intersection = IntersectSegments(ref polygon[t], ref polygon[c], ref o, ref s);
            if (intersection.Intersects)
            {
                return intersection.Point;
            }
        }

        // Zero is returned when nothing hits, so a real hit at that value cannot be told
        // apart.
        return Vector2.Zero;
    }

    /// <summary>
    /// Checks whether the point lies within the coordinate range of the segment.
    /// </summary>
    private static bool IsWithinSegmentRange(ref Vector2 start, ref Vector2 end, ref Vector2 point)
    {
        // For vertical segments the Y range is checked, otherwise the X range. The point is
        // assumed to already be collinear.
        if (start.VectorX == end.VectorX)
        {
            if (start.VectorY <= point.VectorY && point.VectorY <= end.VectorY)
            {
                return true;
            }
            if (end.VectorY <= point.VectorY && point.VectorY <= start.VectorY)
            {
                return true;
            }
        }
        else
        {
            if (start.VectorX <= point.VectorX && point.VectorX <= end.VectorX)
            {
                return true;
            }

            if (end.VectorX <= point.VectorX && point.VectorX <= start.VectorX)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    ///  Intersects segment(a,d) with segment(o,t).
    /// </summary>
    public static SegmentIntersection IntersectSegments(ref Vector2 a, ref Vector2 d, ref Vector2 o, ref Vector2 t)
    {
        SegmentIntersection w = new();
        // This is the determinant of the two direction vectors. Zero means parallel or degenerate
        // segments.
        double adva = a.VectorX * (t.VectorY - o.VectorY) +
                d.VectorX * (o.VectorY - t.VectorY) +
                t.VectorX * (d.VectorY - a.VectorY) +
                o.VectorX * (a.VectorY - d.VectorY);
        if (MathUtil.IsZero(adva))
        {
            // Triangles are either co-linear, or degenerate double co-location
            // Check for whether segments overlap if co-linear
            // Segments are co-linear if the area of the opposite "line" is zero
            if (MathUtil.IsZero((d.VectorX - a.VectorX) * (o.VectorY - a.VectorY) - (o.VectorX - a.VectorX) * (d.VectorY - a.VectorY)))
            {
                // If even one point is inside then lines overlap
                if (IsWithinSegmentRange(ref a, ref d, ref o))
                {
                    // On overlap, the first endpoint found inside the other segment is reported.
                    // Intersects is not set on these returns.
                    w.AtStartB = true;
                    w.Overlapping = true;
                    w.Point = o;
                    return w;
                }
                else if (IsWithinSegmentRange(ref a, ref d, ref t))
                {
                    w.AtEndB = true;
                    w.Point = t;
                    w.Overlapping = true;
                    return w;
                }
                else if (IsWithinSegmentRange(ref o, ref t, ref a))
                {
                    w.AtStartA = true;
                    w.Point = a;
                    w.Overlapping = true;
                    return w;
                }
                else if (IsWithinSegmentRange(ref o, ref t, ref d))
                {
                    w.AtEndA = true;
                    w.Point = d;
                    w.Overlapping = true;
                    return w;
                }
                w.Intersects = false;
                return w;
            }
            w.Intersects = false;
            return w;
        }

        double adva2 = a.VectorX * (t.VectorY - o.VectorY) +
                o.VectorX * (a.VectorY - t.VectorY) +
                t.VectorX * (o.VectorY - a.VectorY);
        // ParamA is the fraction along a→d, and ParamB the fraction along o→t. Both in 0..1 means
        // the segments meet.
        w.ParamA = (adva2) / (adva);
        if (MathUtil.IsZero(adva2))
        {
            w.AtStartA = true;
        }
        else if (MathUtil.AreEqual(adva2, adva))
        {
            w.AtEndA = true;
        }

        double adva3 = -1f * (a.VectorX * (o.VectorY - d.VectorY) +
                d.VectorX * (a.VectorY - o.VectorY) +
                o.VectorX * (d.VectorY - a.VectorY));
        w.ParamB = (adva3) / (adva);
        if (MathUtil.IsZero(adva3))
        {
            w.AtStartB = true;
        }
        else if (MathUtil.AreEqual(adva3, adva))
        {
            w.AtEndB = true;
        }

        if (MathUtil.IsInUnitRange(w.ParamA) && MathUtil.IsInUnitRange(w.ParamB))
        {
            w.Intersects = true;
            if (w.AtStartA && w.AtStartB)
            {
                w.Point = a;             //RETURN A
            }
            else if (w.AtStartA && w.AtEndB)
            {
                w.Point = a;             //RETURN A
            }
            else if (w.AtEndA && w.AtStartB)
            {
                w.Point = d;             //RETURN D
            }
            else if (w.AtEndA && w.AtEndB)
            {
                w.Point = d;             //RETURN D
            }
            else
            {
                // ParamA is cast to float, so very long segments lose precision here.
                w.Point = a + (float)w.ParamA * (d - a);        //RETURN normal
            }
        }
        else
        {
            w.Intersects = false;
        }

        return w;
    }

    /// <summary>
    /// if the point is on the left side of the segment
    /// </summary>
    public static bool IsLeftOfEdge(Vector2D start, Vector2D end, Vector2D point) => (end.VectorX - start.VectorX) * (point.VectorY - start.VectorY) - (end.VectorY - start.VectorY) * (point.VectorX - start.VectorX) > 0;

    /// <summary>
    /// if the point is on the left side of the segment
    /// </summary>
    public static bool IsLeftOfEdge(ref Vector2D start, ref Vector2D end, ref Vector2D point) => (end.VectorX - start.VectorX) * (point.VectorY - start.VectorY) - (end.VectorY - start.VectorY) * (point.VectorX - start.VectorX) > 0;

    /// <summary>
    /// if the point is on the left side of the segment
    /// </summary>
    public static bool IsLeftOfEdge(Vector2 start, Vector2 end, Vector2 point) => (end.VectorX - start.VectorX) * (point.VectorY - start.VectorY) - (end.VectorY - start.VectorY) * (point.VectorX - start.VectorX) > 0;

    /// <summary>
    /// if the point is on the left side of the segment
    /// </summary>
    public static bool IsLeftOfEdge(ref Vector2 start, ref Vector2 end, ref Vector2 point) => (end.VectorX - start.VectorX) * (point.VectorY - start.VectorY) - (end.VectorY - start.VectorY) * (point.VectorX - start.VectorX) > 0;

    /// <summary>
    /// if the point is on the right side of the segment
    /// </summary>
    public static bool IsRightOfEdge(Vector2D start, Vector2D end, Vector2D point) => (end.VectorX - start.VectorX) * (point.VectorY - start.VectorY) - (end.VectorY - start.VectorY) * (point.VectorX - start.VectorX) < 0;

    /// <summary>
    /// if the point is on the right side of the segment
    /// </summary>
    public static bool IsRightOfEdge(Vector2 start, Vector2 end, Vector2 point) => (end.VectorX - start.VectorX) * (point.VectorY - start.VectorY) - (end.VectorY - start.VectorY) * (point.VectorX - start.VectorX) < 0;

    /// <summary>
    /// if the two segments cross each other
    /// </summary>
    public static bool AreSegmentsCrossing(ref Vector2 firstStart, ref Vector2 firstEnd, ref Vector2 secondStart, ref Vector2 secondEnd)
    {

        // Both segments must straddle each other's line. Touching or collinear contact counts only
        // when the strict left tests differ.
        bool sticks = IsLeftOfEdge(ref secondStart, ref secondEnd, ref firstStart) != IsLeftOfEdge(ref secondStart, ref secondEnd, ref firstEnd);
        bool sectk = IsLeftOfEdge(ref firstStart, ref firstEnd, ref secondStart) != IsLeftOfEdge(ref firstStart, ref firstEnd, ref secondEnd);

        if (sticks && sectk)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Test if two polygons overlap (are colliding) based on their vertex coordinates.
    /// </summary>
    public static bool PolygonsOverlap(Vector2[] first, Vector2[] second)
    {
        int numEdgesA = first.Length;
        int numEdgesB = second.Length;

        // Check intersections between edges
        for (int i = 0; i < numEdgesA; i++)
        {
            int ii = (i + 1) % numEdgesA;

            for (int j = 0; j < numEdgesB; j++)
            {
                int jj = (j + 1) % numEdgesB;

                if (AreSegmentsCrossing(ref first[i], ref first[ii], ref second[j], ref second[jj]))
                {
                    return true;
                }
            }
        }

        // Check if some of b is inside of a
        Containment inside_A_in_B = Containment.Unknown;
        // With no edge crossings, one polygon is either wholly inside the other or disjoint, so
        // testing one vertex is enough. A result of On or Ambiguous also counts as overlap.
        ClassifyPointWinding(ref inside_A_in_B, first, ref second[0]);
        if (inside_A_in_B != Containment.Outside)
        {
            return true;
        }

        // Check if some of a is inside of b
        Containment inside_B_in_A = Containment.Unknown;
        ClassifyPointWinding(ref inside_B_in_A, second, ref first[0]);
        if (inside_B_in_A != Containment.Outside)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    ///  Returns the squared-root minimal distance between the boundaries of the 2 polygons, or -1 if they overlap.
    /// </summary>
    public static float ComputePolygonDistance(Vector2[] first, Vector2[] second, out Vector2 firstPoint, out Vector2 secondPoint)
    {
        firstPoint = Vector2.Zero;
        secondPoint = Vector2.Zero;

        if (PolygonsOverlap(first, second))
        {
            // -1 marks overlap, and the out points then stay at Zero.
            return -1;
        }

        float lenSqrd;
        int s0, s1, s2, s3;
        int n;
        float m;

        Vector2 buffer = Vector2.Zero;
        lenSqrd = float.MaxValue;

        s0 = first.Length;
        s1 = second.Length;

        for (s2 = 0; s2 < s0; s2++)
        {
            for (s3 = 0; s3 < s1; s3++)
            {
                n = (s3 + 1) % s1;
                m = DistanceToSegmentWithPoint(ref second[s3], ref second[n], ref first[s2], out buffer);
                if (m < lenSqrd)
                {
                    lenSqrd = m;
                    firstPoint = first[s2];
                    secondPoint = buffer;
                }

            }
        }

        for (s2 = 0; s2 < s1; s2++)
        {
            for (s3 = 0; s3 < s0; s3++)
            {
                n = (s3 + 1) % s0;
                m = DistanceToSegmentWithPoint(ref first[s3], ref first[n], ref second[s2], out buffer);
                if (m < lenSqrd)
                {
                    lenSqrd = m;
                    // In this pass the roles swap: firstPoint holds a vertex of second, and
                    // secondPoint a point on first.
                    firstPoint = second[s2];
                    secondPoint = buffer;
                }
            }
        }
        // Distances are compared squared and converted to a length once at the end.
        return (float)Math.Sqrt(lenSqrd);
    }

    /// <summary>
    /// Returns Signed distance of the point to the shape. If the point is outside the result is positive, if the point is inside, it's negative
    /// </summary>
    public static float ComputeSignedDistanceToShape(PolygonNode shape, Vector2 point)
    {
        Vector2 buffer = Vector2.Zero;

        float minDist = float.MaxValue;
        int i;
        float length;
        int j;

        for (i = 0; i < shape.Points.Length; i++)
        {
            j = (i + 1) % shape.Points.Length;

            length = DistanceToSegmentWithPoint(ref shape.Points[i], ref shape.Points[j], ref point, out buffer);
            if (length < minDist)
            {
                minDist = length;
            }

        }

        float sign = 1f;

        // The sign comes from the shape's own containment test. Points on the boundary have a
        // magnitude of about 0 either way.
        if (shape.ContainsPoint(ref point))
        {
            sign = -1f;
        }
        return sign * (float)Math.Sqrt(minDist);
    }


    /// <summary>
    /// fast even-odd rule, tests for hundreds of polygon points.
    /// </summary>
    public static char ClassifyPointInPolygon(System.Collections.Generic.List<SupportSegment> segments, Vector2D point)
    {
        System.Collections.Generic.List<SupportSegment> shifted = new System.Collections.Generic.List<SupportSegment>();
        for (int t = 0; t < segments.Count; t++)
        {
            // The segments are copied and shifted so that the query point sits at the origin. The
            // colour and tag are carried along but play no part in the test.
            shifted.Add(new SupportSegment(segments[t].Start - point, segments[t].End - point, SkiaSharp.SKColors.Beige, segments[t].Index));
        }
        int num = 0;
        int num2 = 0;
        double crossing;
        foreach (SupportSegment item in shifted)
        {
            SupportSegment curr = item;
            // A segment endpoint equal to the query point means the point is a vertex, reported as
            // 'v'.
            if (curr.Start == Vector2D.Zero || curr.End == Vector2D.Zero)
            {
                return 'v';
            }

            // The two half-open tests treat Y=0 differently. Their parities only disagree when the
            // origin lies on an edge, and that case is reported as 'e'.
            bool crossesUp = curr.Start.VectorY > 0.0 != curr.End.VectorY > 0.0;
            bool crossesDown = curr.Start.VectorY < 0.0 != curr.End.VectorY < 0.0;
            if (crossesDown || crossesUp)
            {
                // After shifting, the query point is the origin. This gives the X at which the
                // edge crosses the line Y=0. For example, an edge from (-1,-1) to (3,1) crosses at
                // X=1.
                crossing = (curr.Start.VectorX * curr.End.VectorY - curr.End.VectorX * curr.Start.VectorY) / (curr.End.VectorY - curr.Start.VectorY);
                if (crossesUp && crossing > 0.0)
                {
                    num++;
                }

                if (crossesDown && crossing < 0.0)
                {
                    num2++;
                }
            }
        }

        // The return codes are 'v' for a vertex, 'e' for a point on an edge, 'i' for inside (odd
        // crossings), and 'o' for outside.
        if (num % 2 != num2 % 2)
        {
            return 'e';
        }

        return (num % 2 != 1) ? 'o' : 'i';
    }

    /// <summary>
    /// determine if a point is inside a closed polygon
    /// </summary>
    /// <returns>Containment.Ambiguous, Containment.On, Containment.Inside or Containment.Outside</returns>
    public static Containment ClassifyPointWinding(System.Collections.Generic.List<Vector2D> polygon, Vector2D point)
    {
        int num = 0;
        int num2 = 0;
        // crossing over axis X=0 in Y and X coordinates
        double V0X_X = 0;
        double V0X_Y = 0;
        double v1o = polygon[0].VectorX - point.VectorX;
        double v1y = polygon[0].VectorY - point.VectorY;
        double V1X_X = 0;
        bool vvxy = false;
        bool v1xy = false;
        for (int i = 0; i < polygon.Count; i++)
        {
            int next = i == polygon.Count - 1 ? 0 : (i + 1);
            V0X_X = v1o;
            V0X_Y = v1y;
            v1o = polygon[next].VectorX - point.VectorX;
            v1y = polygon[next].VectorY - point.VectorY;
            // A vertex equal to the point returns On immediately, before any crossing count.
            if (V0X_X == 0.0 && V0X_Y == 0.0)
            {
                return Containment.On;
            }

            // The upward and downward half-open crossing counts have different parity only when
            // the point sits on an edge. Those points are returned as Ambiguous.
            vvxy = !(V0X_Y > 0.0 == v1y > 0.0);
            v1xy = !(V0X_Y < 0.0 == v1y < 0.0);
            if (v1xy || vvxy)
            {
                // This is the X of the edge's crossing with Y=0, relative to the point.
                V1X_X = (V0X_X * v1y - v1o * V0X_Y) / (v1y - V0X_Y);
                if (vvxy && V1X_X > 0.0)
                {
                    num++;
                }
                if (v1xy && V1X_X < 0.0)
                {
                    num2++;
                }
            }
        }

        if (num % 2 != num2 % 2)
        {
            return Containment.Ambiguous;
        }

        return (num % 2 == 1) ? Containment.Inside : Containment.Outside;
    }

    /// <summary>
    /// determine if a point is inside a closed polygon
    /// </summary>
    /// <returns>Containment.Ambiguous, Containment.On, Containment.Inside or Containment.Outside</returns>
    public static Containment ClassifyPointWinding(System.Collections.Generic.List<Vector2> polygon, Vector2 point)
    {
        int num = 0;
        int num2 = 0;
        // crossing over axis X=0 in Y and X coordinates
        double V0X_X = 0;
        double V0X_Y = 0;
        double v1o = polygon[0].VectorX - point.VectorX;
        double v1y = polygon[0].VectorY - point.VectorY;
        double V1X_X = 0;
        bool vvxy = false;
        bool v1xy = false;
        for (int i = 0; i < polygon.Count; i++)
        {
            int next = i == polygon.Count - 1 ? 0 : (i + 1);
            V0X_X = v1o;
            V0X_Y = v1y;
            v1o = polygon[next].VectorX - point.VectorX;
            v1y = polygon[next].VectorY - point.VectorY;
            if (V0X_X == 0.0 && V0X_Y == 0.0)
            {
                return Containment.On;
            }

            // This is the same crossing test as the List overload, working on doubles taken from
            // the float coordinates.
            vvxy = !(V0X_Y > 0.0 == v1y > 0.0);
            v1xy = !(V0X_Y < 0.0 == v1y < 0.0);
            if (v1xy || vvxy)
            {
                V1X_X = (V0X_X * v1y - v1o * V0X_Y) / (v1y - V0X_Y);
                if (vvxy && V1X_X > 0.0)
                {
                    num++;
                }
                if (v1xy && V1X_X < 0.0)
                {
                    num2++;
                }
            }
        }

        if (num % 2 != num2 % 2)
        {
            return Containment.Ambiguous;
        }

        return (num % 2 == 1) ? Containment.Inside : Containment.Outside;
    }

    /// <summary>
    /// position of the point with respect to a closed polygon described by its vertices
    /// </summary>
    public static void ClassifyPointWinding(ref Containment result, Vector2[] vertices, ref Vector2 point)
    {
        result = Containment.Unknown;
        double num;
        int num2 = 0, num3 = 0;
        double num4 = vertices[0].VectorX - point.VectorX;
        num = vertices[0].VectorY - point.VectorY;
        double V1X_X = 0;
        bool vvxy = false;
        bool v1xy = false;

        for (int i = 0; i < vertices.Length; i++)
        {
            int num5 = (i + 1) % vertices.Length;

            double num11 = num4;
            double v1y = num;
            num4 = vertices[num5].VectorX - point.VectorX;
            num = vertices[num5].VectorY - point.VectorY;
            // A vertex that coincides with the point gives On and stops the scan.
            if (num11 == 0.0 && v1y == 0.0)
            {
                result = Containment.On;
                return;
            }

            vvxy = !(v1y > 0.0 == num > 0.0);
            v1xy = !(v1y < 0.0 == num < 0.0);
            // The non-short-circuit | has the same effect here, since both flags are already
            // computed.
            if (v1xy | vvxy)
            {
                V1X_X = (num11 * num - num4 * v1y) / (num - v1y);
                if (vvxy && V1X_X > 0.0)
                {
                    num2++;
                }

                if (v1xy && V1X_X < 0.0)
                {
                    num3++;
                }
            }
        }

        // A parity mismatch means the point lies on an edge that passes through no vertex.
        if (num2 % 2 != num3 % 2)
        {
            result = Containment.Ambiguous;
        }
        else
        {
            result = (num2 % 2 != 1) ? Containment.Outside : Containment.Inside;
        }
    }

    /// <summary>
    ///  Determines the position of two polygons to each other.
    /// </summary>
    public static ContactKind ClassifyShapeRelation(Polygon first, Polygon second, bool strict)
    {
        bool allFirstInside = true;
        bool someFirstInside = false;
        foreach (Vector2D item in first.Vertices)
        {
            // A vertex that second.ContainsPoint accepts clears allFirstInside. Only vertices it
            // rejects, but that the winding test does not call Outside, count as inside.
            if (second.ContainsPoint(item))
            {
                allFirstInside = false;
            }
            else
            {
                if (ClassifyPointWinding(second.Vertices, item) != Containment.Outside)
                {
                    someFirstInside = true;
                    if (allFirstInside)
                    {
                        continue;
                    }

                    // Once allFirstInside is false, the first inside vertex found is enough, so
                    // the scan stops.
                    break;
                }

                allFirstInside = false;
            }
        }

        if (allFirstInside)
        {
            return ContactKind.FirstInsideSecond;
        }

        bool allSecondInside = true;
        bool someSecondInside = false;
        foreach (Vector2D item2 in second.Vertices)
        {
            if (first.ContainsPoint(item2))
            {
                allSecondInside = false;
            }
            else
            {
                if (ClassifyPointWinding(first.Vertices, item2) != Containment.Outside)
                {
                    someSecondInside = true;
                    if (allSecondInside)
                    {
                        continue;
                    }

                    break;
                }

                allSecondInside = false;
            }
        }

        if (allSecondInside)
        {
            return ContactKind.SecondInsideFirst;
        }

        // Inside counts from both directions combine into the result. If neither polygon has a
        // vertex inside the other, the result is None, even if their edges cross.
        if (someFirstInside && !someSecondInside)
        {
            return ContactKind.FirstPartlyInside;
        }

        if (someSecondInside && !someFirstInside)
        {
            return ContactKind.SecondPartlyInside;
        }

        if (someSecondInside && someFirstInside)
        {
            return ContactKind.Intersecting;
        }

        return ContactKind.None;
    }

    /// <summary>
    /// fast even-odd rule, tests for hundreds of polygon points.
    /// </summary>
    public static char ClassifyPointInPolygon(System.Collections.Generic.List<Vector2> polygon, Vector2 point)
    {
        System.Collections.Generic.List<SupportSegment> segments = new System.Collections.Generic.List<SupportSegment>();

        for (int i = 0; i < polygon.Count; i++)
        {
            int j = i + 1;

            if (i == polygon.Count - 1)
            {
                j = 0;
            }

            segments.Add(new SupportSegment(new Vector2D(polygon[i].VectorX, polygon[i].VectorY), new Vector2D(polygon[j].VectorX, polygon[j].VectorY), SkiaSharp.SKColors.Beige, 0));
        }

        return ClassifyPointInPolygon(segments, new Vector2D(point.VectorX, point.VectorY));
    }
    /// <summary>
    /// fast even-odd rule, tests for hundreds of polygon points.
    /// </summary>
    public static char ClassifyPointInPolygon(System.Collections.Generic.List<Vector2D> polygon, Vector2D point)
    {
        System.Collections.Generic.List<SupportSegment> segments = new System.Collections.Generic.List<SupportSegment>();

        for (int i = 0; i < polygon.Count; i++)
        {
            int j = i + 1;

            if (i == polygon.Count - 1)
            {
                j = 0;
            }

            segments.Add(new SupportSegment(new Vector2D(polygon[i].VectorX, polygon[i].VectorY), new Vector2D(polygon[j].VectorX, polygon[j].VectorY), SkiaSharp.SKColors.Beige, 0));
        }

        return ClassifyPointInPolygon(segments, new Vector2D(point.VectorX, point.VectorY));
    }


    /// <summary>
    /// Determines if an input polyline has a positive signed area (counter-clockwise).
    /// </summary>
    public static bool IsCounterClockwise(System.Collections.Generic.List<Vector2> polygon)
    {
        double result = 0.0;
        for (int i = 0; i < polygon.Count; i++)
        {
            int index2 = i + 1;

            if (i == polygon.Count - 1)
            {
                index2 = 0;
            }

            result += polygon[i].VectorX * polygon[index2].VectorY - polygon[index2].VectorX * polygon[i].VectorY;
        }

        // A zero area, including empty or collinear input, counts as not counter-clockwise.
        if (result > 0.0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Determines if an input polyline has a positive signed area (counter-clockwise).
    /// </summary>
    public static bool IsCounterClockwise(System.Collections.Generic.List<Vector2D> polygon)
    {
        double result = 0.0;
        for (int i = 0; i < polygon.Count; i++)
        {
            int index2 = i + 1;

            if (i == polygon.Count - 1)
            {
                index2 = 0;
            }

            result += polygon[i].VectorX * polygon[index2].VectorY - polygon[index2].VectorX * polygon[i].VectorY;
        }

        if (result > 0.0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Generates points evenly spaced on a circle.
    /// </summary>
    public static System.Collections.Generic.List<Vector2> GenerateCirclePoints(
        Vector2 center,
        float radius,
        int count,
        bool counterClockwise)
    {
        int i;
        System.Collections.Generic.List<Vector2>
            result = new System.Collections.Generic.List<Vector2>();
        float sinus;
        Vector32 pivot = new Vector32(radius, 0f, 0f);
        sinus = 1;

        if (!counterClockwise)
        {
            sinus = -1;
        }

        // The rotation step is 360/count degrees, negated for clockwise. count 0 divides by zero.
        Matrix42 mtx = Matrix42.CreateRotation(sinus * 360f / count * (float)Math.PI / 180f);
        for (i = 0; i < count; i++)
        {
            // The pivot rotates before the first point is added, so the first point sits one step
            // past +X. For example, count 4 counter-clockwise gives (0,r), (-r,0), (0,-r), (r,0).
            pivot = Vector32.Transform(pivot, mtx);
            result.Add((pivot.ToVector2() + center));

        }
        return result;
    }
    /// <summary>
    /// Generates the vertices of a regular polygon.
    /// </summary>
    public static Vector2[] GeneratePolygonVertices(
        Vector2 center,
        float radius,
        int count,
        bool counterClockwise)
    {
        Vector2[] array = new Vector2[count];
        // The step is 2π/count as a float, and the first vertex lies on +X at angle 0.
        float num = 6.28318548f / count;
        float num2 = 0f;
        for (int i = 0; i < count; i++)
        {
            array[i].VectorX = center.VectorX + radius * (float)Math.Cos(num2);
            array[i].VectorY = center.VectorY + radius * (float)Math.Sin(num2);
            num2 += num;
        }

        if (!counterClockwise)
        {
            // Reversing makes the order clockwise, and the angle-0 vertex becomes the last one.
            Array.Reverse(array);
        }

        return array;
    }

    /// <summary>
    /// Generates points evenly spaced on a circle.
    /// </summary>
    public static System.Collections.Generic.List<Vector2D> GenerateCirclePoints(
        Vector2D center,
        float radius,
        int count,
        bool counterClockwise)
    {
        int i;
        System.Collections.Generic.List<Vector2D>
            result = new System.Collections.Generic.List<Vector2D>();
        float sinus;
        Point3D pivot = new Point3D(radius, 0d, 0d);
        sinus = 1;

        if (!counterClockwise)
        {
            sinus = -1;
        }

        Rotation2d qtr = Rotation2d.FromAngle((double)(sinus * 360f / count * (float)Math.PI / 180f));
        for (i = 0; i < count; i++)
        {
            // This has the same step and order as the Vector2 overload, using a double-precision
            // rotation.
            pivot = Point3D.Rotate(pivot, qtr);
            result.Add((pivot.ToVector2D() + center));

        }
        return result;
    }

    /// <summary>
    /// Bounding box of the points, optionally in a rotated frame
    /// </summary>
    public static Margins ComputeBoundingBox(System.Collections.Generic.List<Vector2D> points, double angle, double margin)
    {
        Vector2D minVector = new Vector2D(double.MaxValue, double.MaxValue);
        Vector2D maxVector = new Vector2D(double.MinValue, double.MinValue);

        if (angle != 0)
        {
            foreach (Vector2D item in points)
            {
                // Points are rotated into the frame first, and the axis-aligned box is taken
                // there.
                Vector2D curr = CoreExtensions.Rotate(item, angle);
                minVector = CoreExtensions.Min(curr, minVector);
                maxVector = CoreExtensions.Max(curr, maxVector);
            }
        }
        else
        {
            foreach (Vector2D item in points)
            {
                minVector = CoreExtensions.Min(item, minVector);
                maxVector = CoreExtensions.Max(item, maxVector);
            }
        }

        // The margin is subtracted from max and added to min, so a positive margin shrinks the box
        // and a negative one grows it.
        maxVector -= new Vector2D(margin, margin);
        minVector += new Vector2D(margin, margin);

        // The corners are ordered max-max, min-max, min-min, max-min.
        Vector2D o1 = new Vector2D(maxVector.VectorX, maxVector.VectorY);
        Vector2D o2 = new Vector2D(minVector.VectorX, maxVector.VectorY);
        Vector2D o3 = new Vector2D(minVector.VectorX, minVector.VectorY);
        Vector2D o4 = new Vector2D(maxVector.VectorX, minVector.VectorY);

        if (angle != 0)
        {

            // The corners are rotated back by -angle so they line up with the unrotated points.
            return new Margins(CoreExtensions.Rotate(o1, -angle), CoreExtensions.Rotate(o2, -angle), CoreExtensions.Rotate(o3, -angle), CoreExtensions.Rotate(o4, -angle));
        }

        return new Margins(o1, o2, o3, o4);

    }

    /// <summary>
    /// rotates each point of the polyline by the angle
    /// </summary>
    public static System.Collections.Generic.List<Vector2D> ScalePoints(System.Collections.Generic.List<Vector2D> points, double angle)
    {
        System.Collections.Generic.List<Vector2D> result = new System.Collections.Generic.List<Vector2D>(points.Count);

        foreach (Vector2D item in points)
        {
            result.Add(CoreExtensions.Rotate(item, angle));
        }

        return result;
    }

    /// <summary>
    /// rotates each point of the polyline by the angle
    /// </summary>
    public static System.Collections.Generic.List<IntPoint> ScalePoints(System.Collections.Generic.List<IntPoint> points, double angle)
    {
        System.Collections.Generic.List<IntPoint> result = new System.Collections.Generic.List<IntPoint>(points.Count);

        foreach (IntPoint item in points)
        {
            result.Add(CoreExtensions.Rotate(item, angle));
        }
        return result;
    }

    /// <summary>
    /// Combined bounding box of a collection of closed polylines
    /// </summary>
    public static BoundingBox4 ComputeInflatedBounds(System.Collections.Generic.List<Vector2D> points, double margin)
    {
        Vector2D minVector = new Vector2D(double.MaxValue, double.MaxValue);
        Vector2D maxVector = new Vector2D(double.MinValue, double.MinValue);

        foreach (Vector2D item in points)
        {
            Vector2D curr = CoreExtensions.Min(item, minVector);
            minVector = curr;
            curr = CoreExtensions.Max(item, maxVector);
            maxVector = curr;
        }

        // This uses the same margin rule: a positive value shrinks and a negative value grows.
        maxVector = maxVector - new Vector2D(margin, margin);
        minVector = minVector + new Vector2D(margin, margin);


        // The max corner is passed first.
        return new BoundingBox4(maxVector, minVector);

    }

    /// <summary>
    /// Combined bounding box of a collection of closed polylines
    /// </summary>
    public static QuadNode ComputeInflatedBounds(System.Collections.Generic.List<Vector2> points, float margin)
    {
        Vector2 minVector = new Vector2(float.MaxValue, float.MaxValue);
        Vector2 maxVector = new Vector2(float.MinValue, float.MinValue);

        foreach (Vector2 item in points)
        {
            Vector2 curr = CoreExtensions.Min(item, minVector);
            minVector = curr;
            curr = CoreExtensions.Max(item, maxVector);
            maxVector = curr;
        }

        maxVector = maxVector - new Vector2(margin, margin);
        minVector = minVector + new Vector2(margin, margin);


        return new QuadNode(maxVector, minVector);

    }


    /// <summary>
    /// Linearly interpolates the Y value of the profile at the given X
    /// </summary>
    public static double InterpolateProfile(System.Collections.Generic.List<Vector2D> profile, double x)
    {
        if (profile.Count == 0)
        {
            return 0.0;
        }
        if (profile.Count == 1)
        {
            return profile[0].VectorY;
        }
        // X must be ascending. Outside the range, the end Y values are held constant.
        if (x <= profile[0].VectorX)
        {
            return profile[0].VectorY;
        }
        if (x >= profile[profile.Count - 1].VectorX)
        {
            return profile[profile.Count - 1].VectorY;
        }
        for (int i = 0; i < profile.Count - 1; i++)
        {
            int num = i + 1;
            if (x >= profile[i].VectorX && x <= profile[num].VectorX)
            {
                double x0 = profile[i].VectorX;
                double x1 = profile[num].VectorX;
                double value;
                double y0 = profile[i].VectorY;
                double y1 = profile[num].VectorY;
                value = x1 - x0;
                // This is linear interpolation. For example, the points (0,0) and (10,20) at x=2.5
                // give 0.75*0 + 0.25*20 = 5.
                return (x1 - x) / value * y0 + (x - x0) / value * y1;
            }
        }

        // This is reached only if a gap exists between X ranges, which happens when X is not
        // ascending.
        return 0.0;
    }


    /// <summary>
    /// Returns lists of index pairs for separate contours
    /// </summary>
    public static System.Collections.Generic.List<System.Collections.Generic.List<IndexPair>> SplitIntoLoops(System.Collections.Generic.List<IndexPair> pairs)
    {
        IndexPair item2;

        System.Collections.Generic.List<System.Collections.Generic.List<IndexPair>> listOfContiguousLists
          = new System.Collections.Generic.List<System.Collections.Generic.List<IndexPair>>();

        while (pairs.Count > 0)
        {
            System.Collections.Generic.List<IndexPair> current = new System.Collections.Generic.List<IndexPair>();
            // Each outer pass starts a new contour from whatever pair is first in the list. The
            // input list is consumed: it is always empty on return.
            IndexPair last = System.Linq.Enumerable.First<IndexPair>(pairs);
            current.Add(last);
            pairs.Remove(last);
            // The lambda captures the variable last rather than its value, so each reassignment of
            // last below makes the search look for a pair touching the new chain tail.
            System.Func<IndexPair, bool> matchesChainTail = p => p.FirstIndex == last.SecondIndex || p.SecondIndex == last.SecondIndex;
            bool flag = true;

            while (flag)
            {
                if (System.Linq.Enumerable.Count(System.Linq.Enumerable.Where(pairs, matchesChainTail)) > 0)
                {
                    item2 = System.Linq.Enumerable.First(System.Linq.Enumerable.Where(pairs, matchesChainTail));

                    pairs.Remove(item2);
                    // A pair that matches by its second index is stored flipped, so every stored
                    // pair runs from the previous tail to a new tail. For example, with tail
                    // (3,7), the pair (9,7) is stored as (7,9).
                    if (item2.SecondIndex == last.SecondIndex)
                    {
                        item2 = new IndexPair(item2.SecondIndex, item2.FirstIndex);
                    }

                    current.Add(item2);
                    last = item2;
                }
                else
                {
                    flag = false;
                    // A contour ends when no remaining pair touches its tail. It is stored whether
                    // or not it closes back on its first index.
                    listOfContiguousLists.Add(current);
                }
            }
        }

        return listOfContiguousLists;
    }

    /// <summary>
    /// chains index pairs into closed contours
    /// </summary>
    public static void ChainSegments(System.Collections.Generic.List<IndexPair> pairs, System.Collections.Generic.List<System.Collections.Generic.List<IndexPair>> loops)
    {
        System.Collections.Generic.List<IndexPair> chain = new System.Collections.Generic.List<IndexPair>();

        while (pairs.Count > 0)
        {
            if (chain.Count == 0)
            {
                IndexPair item = pairs[0];
                chain.Add(item);
                pairs.RemoveAt(0);
            }
            else
            {
                IndexPair next = System.Linq.Enumerable.FirstOrDefault(pairs, p => p.FirstIndex == System.Linq.Enumerable.Last(chain).SecondIndex);
                // FirstOrDefault yields a pair with both indices zero when nothing matches, so a
                // real pair (0,0) is treated the same as no match.
                if (next.FirstIndex == 0 && next.SecondIndex == 0)
                {
                    // The open chain is dropped here. Its pairs were already removed from the
                    // input, so they never reach any loop.
                    chain.Clear();
                }
                else
                {
                    chain.Add(next);
                    pairs.Remove(next);
                    // A chain counts as closed when its tail index equals the head index of its
                    // first pair.
                    if (System.Linq.Enumerable.Last(chain).SecondIndex == System.Linq.Enumerable.First(chain).FirstIndex)
                    {
                        // Closed chains are stored reversed, so each loop lists its pairs in the
                        // opposite order to how they were found.
                        chain.Reverse();
                        loops.Add(chain);
                        chain = new System.Collections.Generic.List<IndexPair>();
                    }
                }
            }
        }
    }

    public static int GetClipperScale()
    {
        // The scale is the number of integer clipper units per model unit. It is derived from an
        // accuracy setting given in thousandths. For example, accuracy 10 gives 1/(10/1000) = 100,
        // and accuracy 1 gives 1000.
        return (int)(1f / (PrintSession.GetAppSettings().CurveOffsetUnionAccuracy / 1000f));
    }

    /// <summary>
    /// gets area of for all polygons combined
    /// </summary>
    public static double SumSignedAreas(System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>> polygons)
    {
        double summedArea = 0;

        foreach (System.Collections.Generic.List<IntPoint> item in polygons)
        {
            summedArea += Clipper.Area(item);
        }

        return summedArea;
    }
    /// <summary>
    /// gets subject polygons that don't overlap the clip polygons
    /// </summary>
    public static System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>> UnionPaths(System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>> subjects, System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>> clips)
    {
        Clipper clipper1 = new Clipper();
        clipper1.AddPaths(subjects, PolyType.ptSubject, true);
        foreach (System.Collections.Generic.List<IntPoint> item in clips)
        {
            clipper1.AddPath(item, PolyType.ptClip, true);
        }

        System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>> result = new System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>>();
        // This is a difference, not a union: subject areas covered by any clip are removed. Both
        // sides use the non-zero fill rule.
        clipper1.Execute(ClipType.ctDifference, result, PolyFillType.pftNonZero, PolyFillType.pftNonZero);
        // CleanPolygons works in scaled integer units. A distance of 1.415 (just over √2) removes
        // vertices within about one diagonal grid step of a neighbour.
        return Clipper.CleanPolygons(result, 1.415);
    }

    /// <summary>
    /// gets the union of the subjects
    /// </summary>
    public static System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>> NormalizePaths(System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>> subjects)
    {
        Clipper clipper1 = new Clipper();
        clipper1.AddPaths(subjects, PolyType.ptSubject, true);
        System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>> result = new System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>>();
        clipper1.Execute(ClipType.ctUnion, result, PolyFillType.pftNonZero, PolyFillType.pftNonZero);
        return result;
    }

    /// <summary>
    /// gets the union of the subjects using the positive fill rule
    /// </summary>
    public static System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>> NormalizePathsPositive(System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>> subjects)
    {
        Clipper clipper1 = new Clipper();
        clipper1.AddPaths(subjects, PolyType.ptSubject, true);
        System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>> result = new System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>>();
        // With the positive fill rule, only regions whose winding count is above zero survive.
        // Clockwise input, or holes wound against the outer contour, are dropped from the union.
        clipper1.Execute(ClipType.ctUnion, result, PolyFillType.pftPositive, PolyFillType.pftPositive);
        return result;
    }


    /// <summary>
    /// Offsets closed paths by the distance using the configured join type.
    /// </summary>
    public static System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>> OffsetPaths(System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>> paths, double distance, bool clean)
    {
        int num = GetClipperScale();

        ClipperLib.JoinType joinType = ClipperLib.JoinType.jtSquare;

        // The miter limit is clamped to 1..25. An arc tolerance of 0.25 scaled units only affects
        // round joins.
        ClipperOffset clipperOffset = new ClipperOffset(MathUtil.Clamp(PrintSession.GetAppSettings().CurveOffsetMiterLimit, 1, 25), 0.25);

        switch ((ClipperLib.JoinType)PrintSession.GetAppSettings().CurveOffsetType)
        {
            case ClipperLib.JoinType.jtMiter:
                {
                    joinType = ClipperLib.JoinType.jtMiter;
                    break;
                }

            case ClipperLib.JoinType.jtRound:
                {
                    joinType = ClipperLib.JoinType.jtRound;
                    break;
                }

            case ClipperLib.JoinType.jtSquare:
                {
                    joinType = ClipperLib.JoinType.jtSquare;
                    break;
                }
        }
        // Every path is offset as a closed polygon, whatever its join type.
        clipperOffset.AddPaths(paths, joinType, EndType.etClosedPolygon);
        System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>> result = new System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>>();

        // The offset distance is in model units, so it is multiplied by the clipper scale to match
        // the integer coordinates. For example, 0.4 at scale 100 gives 40.
        clipperOffset.Execute(ref result, distance * num);
        if (clean)
        {
            return Clipper.CleanPolygons(result, 1.415);
        }

        return result;
    }


    /// <summary>
    /// Creates an offset polygon from an input polyline.
    /// </summary>
    public static System.Collections.Generic.List<Vector2> OffsetPolygonOutline(System.Collections.Generic.List<Vector2> polygon, float distance)
    {
        System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>> list = OffsetPaths(new System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>> { ToClipperPath(polygon) }, distance, true);
        if (list.Count > 0)
        {
            // The path with the most vertices is returned, which is not necessarily the largest
            // one in area. All other result paths are discarded.
            return FromClipperPathFloat(System.Linq.Enumerable.First(System.Linq.Enumerable.OrderByDescending(list, delegate (System.Collections.Generic.List<IntPoint> path)
            {
                System.Collections.Generic.List<IntPoint> list1 = path;
                return list1.Count;
            })));
        }

        return new System.Collections.Generic.List<Vector2>();
    }

    /// <summary>
    /// Creates an offset polygon from an input open polyline.
    /// </summary>
    public static System.Collections.Generic.List<Vector2> OffsetPolygonInward(System.Collections.Generic.List<Vector2> polyline, double distance, bool clean)
    {
        System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>> input = new System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>>();
        System.Collections.Generic.List<IntPoint> item = ToClipperPath(polyline);
        input.Add(item);
        System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>> result2;
        int num = GetClipperScale();

        ClipperLib.JoinType joinType = ClipperLib.JoinType.jtMiter;

        ClipperOffset clipperOffset = new ClipperOffset(MathUtil.Clamp(PrintSession.GetAppSettings().CurveOffsetMiterLimit, 1, 25), 0.25);
        // The input is treated as an open polyline with butt ends, so the result is a band around
        // the line rather than a shrunken polygon.
        clipperOffset.AddPaths(input, joinType, EndType.etOpenButt);
        System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>> result = new System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>>();
        clipperOffset.Execute(ref result, distance * num);
        result2 = Clipper.CleanPolygons(result, 1.415);
        if (result2.Count > 0)
        {
            return FromClipperPathFloat(System.Linq.Enumerable.First(System.Linq.Enumerable.OrderByDescending(result2, (System.Collections.Generic.List<IntPoint> path) =>
            {
                System.Collections.Generic.List<IntPoint> list1 = path;
                return list1.Count;
            })));
        }
        return new System.Collections.Generic.List<Vector2>();
    }

    /// <summary>
    /// Maps the configured join type to the FClipper2 join type.
    /// </summary>
    public static FClipper2.JoinType GetFClipperJoinType()
    {
        return (ClipperLib.JoinType)PrintSession.GetAppSettings().CurveOffsetType switch
        {
            ClipperLib.JoinType.jtMiter => FClipper2.JoinType.Miter,
            ClipperLib.JoinType.jtRound => FClipper2.JoinType.Round,
            _ => FClipper2.JoinType.Square,
        };
    }

    /// <summary>
    /// Converts an input vertex collection to 64bit vertex path collection, multiplied by the clipper scale
    /// </summary>
    public static System.Collections.Generic.List<ClipperLib.IntPoint> ToClipperPath(System.Collections.Generic.List<Vector2D> points)
    {
        int num = GetClipperScale();

        System.Collections.Generic.List<ClipperLib.IntPoint> list = new System.Collections.Generic.List<ClipperLib.IntPoint>();

        foreach (Vector2D item in points)
        {
            // The double-to-long conversion in IntPoint drops the fractional part after scaling.
            list.Add(new ClipperLib.IntPoint(item.VectorX * num, item.VectorY * num));
        }

        return list;
    }

    /// <summary>
    /// Converts input vertex collections to 64bit vertex path collections, multiplied by the clipper scale
    /// </summary>
    public static System.Collections.Generic.List<System.Collections.Generic.List<ClipperLib.IntPoint>> ToClipperPaths(System.Collections.Generic.List<System.Collections.Generic.List<Vector2D>> polylines)
    {
        System.Collections.Generic.List<System.Collections.Generic.List<ClipperLib.IntPoint>> list
          = new System.Collections.Generic.List<System.Collections.Generic.List<ClipperLib.IntPoint>>();

        foreach (System.Collections.Generic.List<Vector2D> item in polylines)
        {
            // Empty paths are skipped, so the output can be shorter than the input and indexes may
            // not line up.
            if (item.Count <= 0)
            {
                continue;
            }

            list.Add(ToClipperPath(item));
        }

        return list;
    }

    /// <summary>
    /// Converts an input vertex collection to 64bit vertex path collection, multiplied by the clipper scale
    /// </summary>
    public static System.Collections.Generic.List<ClipperLib.IntPoint> ToClipperPath(System.Collections.Generic.List<Vector2> points)
    {
        int num = GetClipperScale();

        System.Collections.Generic.List<ClipperLib.IntPoint> list = new System.Collections.Generic.List<ClipperLib.IntPoint>();

        foreach (Vector2 item in points)
        {
            list.Add(new ClipperLib.IntPoint(item.VectorX * num, item.VectorY * num));
        }

        return list;
    }

    /// <summary>
    /// Converts input vertex collections to 64bit vertex path collections, multiplied by the clipper scale
    /// </summary>
    public static System.Collections.Generic.List<System.Collections.Generic.List<ClipperLib.IntPoint>> ToClipperPaths(System.Collections.Generic.List<System.Collections.Generic.List<Vector2>> polylines)
    {
        System.Collections.Generic.List<System.Collections.Generic.List<ClipperLib.IntPoint>> list
          = new System.Collections.Generic.List<System.Collections.Generic.List<ClipperLib.IntPoint>>();

        foreach (System.Collections.Generic.List<Vector2> item in polylines)
        {
            if (item.Count <= 0)
            {
                continue;
            }

            list.Add(ToClipperPath(item));
        }

        return list;
    }

    /// <summary>
    /// Converts an input 64bit vertex path to a vertex collection, divided by the clipper scale
    /// </summary>
    public static System.Collections.Generic.List<Vector2D> FromClipperPath(System.Collections.Generic.List<ClipperLib.IntPoint> path)
    {
        int num = GetClipperScale();

        System.Collections.Generic.List<Vector2D> list = new System.Collections.Generic.List<Vector2D>();

        foreach (ClipperLib.IntPoint item in path)
        {
            // Dividing by a float scale means precision is float-level even for the Vector2D
            // output.
            list.Add(new Vector2D(item.X / (float)num, item.Y / (float)num));
        }

        return list;
    }

    /// <summary>
    /// Converts input 64bit vertex paths to vertex collections, divided by the clipper scale
    /// </summary>
    public static System.Collections.Generic.List<System.Collections.Generic.List<Vector2D>> FromClipperPaths(System.Collections.Generic.List<System.Collections.Generic.List<ClipperLib.IntPoint>> paths)
    {
        System.Collections.Generic.List<System.Collections.Generic.List<Vector2D>> list
          = new System.Collections.Generic.List<System.Collections.Generic.List<Vector2D>>();

        foreach (System.Collections.Generic.List<ClipperLib.IntPoint> item in paths)
        {
            if (item.Count <= 0)
            {
                continue;
            }

            list.Add(FromClipperPath(item));
        }

        return list;
    }

    /// <summary>
    /// Converts an input 64bit vertex path to a vertex collection, divided by the clipper scale
    /// </summary>
    public static System.Collections.Generic.List<Vector2> FromClipperPathFloat(System.Collections.Generic.List<ClipperLib.IntPoint> path)
    {
        int num = GetClipperScale();

        System.Collections.Generic.List<Vector2> list = new System.Collections.Generic.List<Vector2>();

        foreach (ClipperLib.IntPoint item in path)
        {
            list.Add(new Vector2(item.X / (float)num, item.Y / (float)num));
        }

        return list;
    }

    /// <summary>
    /// Converts input 64bit vertex paths to vertex collections, divided by the clipper scale
    /// </summary>
    public static System.Collections.Generic.List<System.Collections.Generic.List<Vector2>> FromClipperPathsFloat(System.Collections.Generic.List<System.Collections.Generic.List<ClipperLib.IntPoint>> paths)
    {
        System.Collections.Generic.List<System.Collections.Generic.List<Vector2>> list
          = new System.Collections.Generic.List<System.Collections.Generic.List<Vector2>>();

        foreach (System.Collections.Generic.List<ClipperLib.IntPoint> item in paths)
        {
            if (item.Count <= 0)
            {
                continue;
            }

            list.Add(FromClipperPathFloat(item));
        }

        return list;
    }


    /// <summary>
    /// returns subject polygons, that don't overlap the clip polygons
    /// </summary>
    public static FClipper2.Paths64 UnionClosedPaths(FClipper2.Paths64 subjects, FClipper2.Paths64 clips)
    {
        FClipper2.Clipper64 clipper1 = new FClipper2.Clipper64();

        foreach (FClipper2.Path64 item in subjects)
        {
            clipper1.AddSubject(item);
        }

        foreach (FClipper2.Path64 item in clips)
        {
            clipper1.AddClip(item);
        }

        FClipper2.Paths64 result = new FClipper2.Paths64();
        clipper1.Execute(FClipper2.ClipType.Difference, FClipper2.FillRule.Positive, result);
        // This is a difference under the positive fill rule, so the subjects must be wound
        // positively to be kept. The 2.5 tolerance is in scaled integer units.
        return FClipper2.Clipper2.SimplifyPaths(result, 2.5, true);
    }

    /// <summary>
    /// returns the parts of the shape that don't overlap the holes
    /// </summary>
    public static System.Collections.Generic.List<PolygonNode> SubtractHoles(PolygonNode shape, System.Collections.Generic.List<PolygonNode> holes)
    {
        System.Collections.Generic.List<PolygonNode> resultC = new System.Collections.Generic.List<PolygonNode>();

        FClipper2.Paths64 clipPolygon = ToPaths64Float(holes);

        FClipper2.Path64 subjectPolygon = ToPath64Array(shape.Points);
        FClipper2.Paths64 subjectPolygonT = new FClipper2.Paths64();
        subjectPolygonT.Add(subjectPolygon);

        // The holes are subtracted from the shape, which is why they are passed as the clip set.
        FClipper2.Paths64 pom = UnionClosedPaths(subjectPolygonT, clipPolygon);

        foreach (FClipper2.Path64 item in pom)
        {
            resultC.Add(new PolygonNode(ToPointArray(item)));
        }

        return resultC;
    }

    /// <summary>
    /// Gets the union of subject polygons
    /// </summary>
    public static FClipper2.Paths64 SelfUnionPaths(FClipper2.Paths64 subjects)
    {
        FClipper2.Clipper64 clipper1 = new FClipper2.Clipper64();

        foreach (FClipper2.Path64 item in subjects)
        {
            clipper1.AddSubject(item);
        }

        FClipper2.Paths64 result = new FClipper2.Paths64();

        clipper1.Execute(FClipper2.ClipType.Union, FClipper2.FillRule.NonZero, result);

        return FClipper2.Clipper2.SimplifyPaths(result, 2.5, true);
    }

    /// <summary>
    /// Gets the union of subject polygons
    /// </summary>
    public static System.Collections.Generic.List<PolygonNode> SelfUnionShapes(System.Collections.Generic.List<PolygonNode> shapes)
    {
        System.Collections.Generic.List<PolygonNode> result = new System.Collections.Generic.List<PolygonNode>();
        FClipper2.Paths64 resultP = SelfUnionPaths(ToPaths64Float(shapes));

        foreach (FClipper2.Path64 item in resultP)
        {
            result.Add(new PolygonNode(ToPointArray(item)));
        }

        return result;
    }

    /// <summary>
    /// Creates offset polygons from input polygons.
    /// </summary>
    public static FClipper2.Paths64 InflatePaths(FClipper2.Paths64 paths, double distance, bool simplify)
    {
        FClipper2.Paths64 result;
        int num = GetClipperScale();
        double miterLimit = MathUtil.Clamp(PrintSession.GetAppSettings().CurveOffsetMiterLimit, 1, 25);

        result = new FClipper2.Paths64();
        // The arguments are the miter limit (clamped to 1..25), an arc tolerance of 0 (which
        // leaves the library to choose), no preserved collinear points, and no reversed output.
        FClipper2.ClipperOffset clipperOffset = new FClipper2.ClipperOffset(
          miterLimit,
          0.0,
          false,
          false
          );
        // The join is always Miter here, whatever join type is configured.
        clipperOffset.AddPaths(paths, FClipper2.JoinType.Miter, FClipper2.EndType.Polygon);
        clipperOffset.Execute(
          distance * num,
          result
        );
        if (simplify)
        {
            return FClipper2.Clipper2.SimplifyPaths(result, 2.5, true);
        }

        return result;
    }

    /// <summary>
    /// Creates overlapping between subject lines and clip polygons.
    /// </summary>
    public static FClipper2.Paths64 ClipOpenPaths(FClipper2.Paths64 lines, FClipper2.Paths64 clips)
    {
        FClipper2.Clipper64 clipper1 = new FClipper2.Clipper64();

        foreach (FClipper2.Path64 item in lines)
        {
            clipper1.AddOpenSubject(item);
        }

        foreach (FClipper2.Path64 item in clips)
        {
            clipper1.AddClip(item);
        }

        FClipper2.Paths64 closedPaths = new FClipper2.Paths64();
        FClipper2.Paths64 result = new FClipper2.Paths64();
        // Clipped open subjects come back in the second output list. The closed list stays empty
        // because only open subjects are added.
        clipper1.Execute(FClipper2.ClipType.Intersection, FClipper2.FillRule.NonZero, closedPaths, result);
        return result;
    }

    /// <summary>
    /// Creates offset polygons from input shapes.
    /// </summary>
    public static System.Collections.Generic.List<PolygonNode> InflateShapes(System.Collections.Generic.List<PolygonNode> shapes, double distance)
    {
        System.Collections.Generic.List<PolygonNode> result = new System.Collections.Generic.List<PolygonNode>();
        FClipper2.Paths64 resultP = InflatePaths(ToPaths64Float(shapes), distance, true);

        foreach (FClipper2.Path64 item in resultP)
        {
            result.Add(new PolygonNode(ToPointArray(item)));
        }

        return result;
    }

    /// <summary>
    /// Creates an offset polygon.
    /// </summary>
    public static System.Collections.Generic.List<PolygonNode> InflateShape(PolygonNode shape, double distance)
    {
        System.Collections.Generic.List<PolygonNode> resultF = new System.Collections.Generic.List<PolygonNode>();
        FClipper2.Path64 subjectPolygon = ToPath64Array(shape.Points);
        // Adds the perimeter of the polygon to a Paths64 object.
        FClipper2.Paths64 solution = new FClipper2.Paths64();
        solution.Add(subjectPolygon);
        FClipper2.Paths64 resultLib = InflatePaths(solution, distance, true);

        foreach (FClipper2.Path64 item in resultLib)
        {
            resultF.Add(new PolygonNode(ToPointArray(item)));
        }

        return resultF;
    }

    /// <summary>
    /// Clips the segments against the shapes and returns the parts of the segments that lie inside them.
    /// </summary>
    public static System.Collections.Generic.List<PointPair3> ClipSegmentsToShapes(System.Collections.Generic.List<PolygonNode> shapes, System.Collections.Generic.List<PointPair3> segments)
    {
        float pco = GetClipperScale();

        FClipper2.Paths64 segmentsVec = new();
        foreach (PointPair3 item in segments)
        {
            PointPair3 curr = item;
            FClipper2.Path64 temp = new FClipper2.Path64();
            // Z is always 0 here, so no Z information survives the clip.
            temp.Add(new FClipper2.Point64(curr.first.VectorX * pco, curr.first.VectorY * pco, 0));
            temp.Add(new FClipper2.Point64(curr.second.VectorX * pco, curr.second.VectorY * pco, 0));
            segmentsVec.Add(temp);
        }

        // Converts the shapes to Clipper Paths
        FClipper2.Paths64 toCliper = ToPaths64Float(shapes);
        FClipper2.Paths64 solutionPaths = ClipOpenPaths(segmentsVec, toCliper);
        System.Collections.Generic.List<PointPair3> result = new System.Collections.Generic.List<PointPair3>();

        foreach (FClipper2.Path64 item in solutionPaths)
        {
            // Each open result path is broken into consecutive point pairs. Because i stops at
            // Count-2, the modulo never wraps, and no closing pair is added.
            for (int i = 0; i < item.Count - 1; i++)
            {
                int j = (i + 1) % item.Count;
                // A freshly constructed pair is used, so only X and Y are set from the clipped
                // path.
                PointPair3 point = new PointPair3();
                point.first.VectorX = item[i].X / pco;
                point.first.VectorY = item[i].Y / pco;
                point.second.VectorX = item[j].X / pco;
                point.second.VectorY = item[j].Y / pco;
                result.Add(point);
            }
        }

        return result;
    }

    /// <summary>
    /// Converts an input vertex collection to 64bit vertex path, multiplied by the clipper scale, with the given Z. Always closes the polygon since clipper path is closed by default.
    /// </summary>
    public static FClipper2.Path64 ToPath64(System.Collections.Generic.List<Vector2D> points, long z)
    {
        int num = GetClipperScale();

        FClipper2.Path64 lineOrPolgonPerimeter = new FClipper2.Path64();
        foreach (Vector2D item in points)
        {
            lineOrPolgonPerimeter.Add(new FClipper2.Point64(item.VectorX * num, item.VectorY * num, z));
        }

        return lineOrPolgonPerimeter;
    }

    /// <summary>
    /// Converts input vertex collections to 64bit vertex paths, multiplied by the clipper scale
    /// </summary>
    public static FClipper2.Paths64 ToPaths64(System.Collections.Generic.List<System.Collections.Generic.List<Vector2D>> polylines, long z)
    {
        FClipper2.Paths64 list = new FClipper2.Paths64();
        foreach (System.Collections.Generic.List<Vector2D> item in polylines)
        {
            if (item.Count <= 0)
            {
                continue;
            }

            list.Add(ToPath64(item, z));
        }

        return list;
    }

    /// <summary>
    /// Converts an input vertex collection to 64bit vertex path, multiplied by the clipper scale. Always closes the polygon since clipper path is closed by default.
    /// </summary>
    public static FClipper2.Path64 ToPath64Float(System.Collections.Generic.List<Vector2> points)
    {
        int num = GetClipperScale();

        FClipper2.Path64 lineOrPolgonPerimeter = new FClipper2.Path64();
        foreach (Vector2 item in points)
        {
            lineOrPolgonPerimeter.Add(
              new FClipper2.Point64(item.VectorX * num, item.VectorY * num, 0));
        }

        return lineOrPolgonPerimeter;
    }

    /// <summary>
    /// Converts an input vertex array to 64bit vertex path, multiplied by the clipper scale
    /// </summary>
    public static FClipper2.Path64 ToPath64Array(Vector2[] points)
    {
        int num = GetClipperScale();

        FClipper2.Path64 lineOrPolgonPerimeter = new FClipper2.Path64();
        foreach (Vector2 item in points)
        {
            lineOrPolgonPerimeter.Add(new FClipper2.Point64(item.VectorX * num, item.VectorY * num, 0));
        }

        return lineOrPolgonPerimeter;
    }

    /// <summary>
    /// Converts input vertex collections to 64bit vertex paths, multiplied by the clipper scale
    /// </summary>
    public static FClipper2.Paths64 ToPaths64Float(System.Collections.Generic.List<System.Collections.Generic.List<Vector2>> polylines)
    {
        FClipper2.Paths64 paths = new FClipper2.Paths64();
        foreach (System.Collections.Generic.List<Vector2> item in polylines)
        {
            if (item.Count <= 0)
            {
                continue;
            }

            paths.Add(ToPath64Float(item));
        }

        return paths;
    }

    /// <summary>
    /// Converts the shapes to 64bit vertex paths, multiplied by the clipper scale
    /// </summary>
    public static FClipper2.Paths64 ToPaths64Float(System.Collections.Generic.List<PolygonNode> shapes)
    {
        FClipper2.Paths64 result = new FClipper2.Paths64();
        foreach (PolygonNode item in shapes)
        {
            // Shapes with no points are skipped, so result indexes may not match the shape
            // indexes.
            if (item.Points.Length == 0)
            {
                continue;
            }

            result.Add(ToPath64Array(item.Points));
        }

        return result;
    }


    /// <summary> Converts a Path64 into a polyline.
    /// <para></para>
    /// The input Path64 has 64bit vertices, divided by the clipper scale<para></para>
    /// The flag is set to false if any point has a positive Z. Otherwise, it is set to true
    /// </summary>
    public static System.Collections.Generic.List<Vector2D> FromPath64Orientation(FClipper2.Path64 path, ref bool noPositiveZ)
    {
        int num = GetClipperScale();

        System.Collections.Generic.List<Vector2D> list = new System.Collections.Generic.List<Vector2D>();
        // The flag is reset on each call. Any point with a positive Z clears it.
        noPositiveZ = true;
        foreach (FClipper2.Point64 item in path)
        {
            if (item.Z > 0)
            {
                noPositiveZ = false;
            }
            list.Add(new Vector2D(item.X / (float)num, item.Y / (float)num));
        }
        return list;
    }

    /// <summary>
    /// Converts an input 64bit vertex path to a vertex collection, divided by the clipper scale
    /// </summary>
    public static System.Collections.Generic.List<Vector2> FromPath64Float(FClipper2.Path64 path)
    {
        int num = GetClipperScale();

        System.Collections.Generic.List<Vector2> result = new System.Collections.Generic.List<Vector2>();

        foreach (FClipper2.Point64 item in path)
        {
            result.Add(new Vector2(item.X / (float)num, item.Y / (float)num));
        }

        return result;
    }

    /// <summary>
    /// Converts an input 64bit vertex path to a vertex array, divided by the clipper scale
    /// </summary>
    public static Vector2[] ToPointArray(FClipper2.Path64 path)
    {
        // A float scale keeps the division fractional.
        float num = GetClipperScale();
        Vector2[] result = new Vector2[path.Count];
        for (int i = 0; i < result.Length; i++)
        {
            result[i].VectorX = path[i].X / num;
            result[i].VectorY = path[i].Y / num;
        }
        return result;
    }

    /// <summary>
    /// Converts input 64bit vertex paths to vertex collections, divided by the clipper scale
    /// </summary>
    public static System.Collections.Generic.List<System.Collections.Generic.List<Vector2>> FromPaths64Float(FClipper2.Paths64 paths)
    {
        System.Collections.Generic.List<System.Collections.Generic.List<Vector2>> result = new System.Collections.Generic.List<System.Collections.Generic.List<Vector2>>();
        foreach (FClipper2.Path64 item in paths)
        {
            if (item.Count <= 0)
            {
                continue;
            }
            result.Add(FromPath64Float(item));
        }
        return result;
    }
}
