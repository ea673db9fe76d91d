using System;

sealed class Intersections
{
    /// <summary>
    /// Splits the triangle into three sub-triangles around the point. The point is inside when
    /// their normals all point the same way. An exactly zero normal means the point is in line with
    /// an edge, and the answer then depends only on that edge's segment.
    /// </summary>
    public static bool IsPointInTriangle(Vector32 point, Vector32 v0, Vector32 v1, Vector32 v2)
    {
        Vector32 toV0 = v0 - point;
        Vector32 toV1 = v1 - point;
        Vector32 toV2 = v2 - point;
        Vector32 normal0 = Vector32.Cross(toV1, toV2);
        Vector32 normal1 = Vector32.Cross(toV2, toV0);
        Vector32 normal2 = Vector32.Cross(toV0, toV1);

        // Only the first exactly zero normal is checked. The point is judged by that edge's
        // segment alone, even if it would lie on another edge.
        if (normal2 == Vector32.Zero)
        {
            DimensionLine edge01 = new DimensionLine(v0, v1, SkiaSharp.SKColors.Red);
            if (edge01.Contains(point))
            {
                return true;
            }

            return false;
        }
        if (normal0 == Vector32.Zero)
        {
            DimensionLine edge12 = new DimensionLine(v1, v2, SkiaSharp.SKColors.Red);
            if (edge12.Contains(point))
            {
                return true;
            }

            return false;
        }
        if (normal1 == Vector32.Zero)
        {
            DimensionLine edge02 = new DimensionLine(v0, v2, SkiaSharp.SKColors.Red);
            if (edge02.Contains(point))
            {
                return true;
            }

            return false;
        }

        // Two dot products are enough: if normal1 and normal2 each agree with normal0, all three
        // agree.
        if (Vector32.Dot(normal0, normal1) < 0)
        {
            return false;
        }
        if (Vector32.Dot(normal0, normal2) < 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Same test as IsPointInTriangle, but "in line with an edge" uses a length tolerance of 1e-6
    /// instead of exact equality. The array must hold at least three vertices, and only the first
    /// three are used.
    /// </summary>
    public static bool IsPointInsideVertices(Vector32[] vertices, Vector32 point)
    {
        Vector32 rel0 = vertices[0] - point;
        Vector32 rel1 = vertices[1] - point;
        Vector32 rel2 = vertices[2] - point;

        Vector32 cross12 = Vector32.Cross(rel1, rel2);
        Vector32 cross20 = Vector32.Cross(rel2, rel0);
        Vector32 cross01 = Vector32.Cross(rel0, rel1);

        // The edges are checked in the order 0-1, 1-2, 2-0. A point near several edge lines is
        // decided by the first one that passes the tolerance.
        if (cross01.Length() < 0.000001f)
        {
            DimensionLine edge01 = new DimensionLine(vertices[0], vertices[1], SkiaSharp.SKColors.Red);
            if (edge01.Contains(point))
            {
                return true;
            }
            return false;
        }
        if (cross12.Length() < 0.000001f)
        {
            DimensionLine edge12 = new DimensionLine(vertices[1], vertices[2], SkiaSharp.SKColors.Red);
            if (edge12.Contains(point))
            {
                return true;
            }
            return false;
        }
        if (cross20.Length() < 0.000001f)
        {
            DimensionLine edge02 = new DimensionLine(vertices[0], vertices[2], SkiaSharp.SKColors.Red);
            if (edge02.Contains(point))
            {
                return true;
            }

            return false;
        }

        if (Vector32.Dot(cross12, cross20) < 0)
        {
            return false;
        }
        if (Vector32.Dot(cross12, cross01) < 0)
        {
            return false;
        }

        return true;
    }

    public static bool IsPointInsideTriangle(Vector32 v0, Vector32 v1, Vector32 v2, Vector32 point)
    {
        Vector32[] vertices = [v0, v1, v2];


        return IsPointInsideVertices(vertices, point);
    }

    /// <summary>
    /// The point is projected onto the triangle's plane first. If the projection lies inside, it is
    /// returned. Otherwise the nearest point on the three edges wins. The normal must match the
    /// triangle, because the plane is built from it and vertices[0].
    /// </summary>
    public static Vector32 ClosestPointOnTriangle(Vector32[] vertices, Vector32 normal, Vector32 point)
    {
        LightBeam plane = new LightBeam(normal, vertices[0]);
        Vector32 projected = plane.SnapToLine(point);

        if (IsPointInsideVertices(vertices, projected))
        {
            return projected;
        }

        Vector32 closest01, closest12, closest20, offset;
        DimensionLine edge01 = new DimensionLine(vertices[0], vertices[1], SkiaSharp.SKColors.Purple);
        DimensionLine edge12 = new DimensionLine(vertices[1], vertices[2], SkiaSharp.SKColors.Purple);
        DimensionLine edge20 = new DimensionLine(vertices[2], vertices[0], SkiaSharp.SKColors.Purple);
        closest01 = edge01.ClosestPointOn(projected);
        closest12 = edge12.ClosestPointOn(projected);
        closest20 = edge20.ClosestPointOn(projected);

        offset = projected - closest01;
        float distance01 = offset.LengthSquared();

        offset = projected - closest12;
        float distance12 = offset.LengthSquared();

        offset = projected - closest20;
        float distance20 = offset.LengthSquared();

        // A tie involving the 0-1 edge returns that edge, other ties fall through to the 2-0 edge.
        // A tie is usually a shared corner, so the point is the same.
        if (distance01 <= distance12 && distance01 <= distance20)
        {
            return closest01;
        }
        if (distance12 < distance01 && distance12 < distance20)
        {
            return closest12;
        }

        return closest20;
    }

    /// <summary>
    /// Same as the array overload, for three separate vertices.
    /// </summary>
    public static Vector32 ClosestPointOnTriangle(Vector32 v0, Vector32 v1, Vector32 v2, Vector32 normal, Vector32 point)
    {
        LightBeam plane = new LightBeam(normal, v0);
        Vector32 projected = plane.SnapToLine(point);

        if (IsPointInsideTriangle(v0, v1, v2, projected))
        {
            return projected;
        }

        Vector32 closest01, closest12, closest20, offset;
        DimensionLine edge01 = new DimensionLine(v0, v1, SkiaSharp.SKColors.Purple);
        DimensionLine edge12 = new DimensionLine(v1, v2, SkiaSharp.SKColors.Purple);
        DimensionLine edge20 = new DimensionLine(v2, v0, SkiaSharp.SKColors.Purple);
        closest01 = edge01.ClosestPointOn(projected);
        closest12 = edge12.ClosestPointOn(projected);
        closest20 = edge20.ClosestPointOn(projected);

        offset = projected - closest01;
        float distance01 = offset.LengthSquared();

        offset = projected - closest12;
        float distance12 = offset.LengthSquared();

        offset = projected - closest20;
        float distance20 = offset.LengthSquared();

        if (distance01 <= distance12 && distance01 <= distance20)
        {
            return closest01;
        }
        if (distance12 < distance01 && distance12 < distance20)
        {
            return closest12;
        }

        return closest20;
    }

    /// <summary>
    /// Signed distance of each vertex from the plane. IsFlagged is false only when all three are
    /// strictly on one side. Straddling, touching at a vertex, or lying fully in the plane all set
    /// it to true.
    /// </summary>
    public static SignTriple ClassifyTriangleSides(Triangle2 triangle, LightBeam plane)
    {
        SignTriple sides = default(SignTriple);
        sides.X = plane.GetSignedOffset(triangle.VertexA);
        sides.Y = plane.GetSignedOffset(triangle.VertexB);
        sides.Z = plane.GetSignedOffset(triangle.VertexC);

        if (sides.X == 0f && sides.Y == 0f && sides.Z == 0f)
        {
            sides.IsFlagged = true;
        }
        else if (sides.X < 0f && sides.Y < 0f && sides.Z < 0f)
        {
            sides.IsFlagged = false;
        }
        else if (sides.X > 0f && sides.Y > 0f && sides.Z > 0f)
        {
            sides.IsFlagged = false;
        }
        else
        {
            sides.IsFlagged = true;
        }

        return sides;
    }

    /// <summary>
    /// Least-squares plane through the points, passing through their centroid. Returns null for
    /// fewer than three points, or when all determinants are zero or negative, as with collinear or
    /// coincident points.
    /// </summary>
    public static LightBeam? FitPlane(System.Collections.Generic.List<Vector32> points)
    {
        if (points.Count < 3)
        {
            return null;
        }

        Vector32 offset, current = default;
        Vector32 sum = Vector32.Zero;

        foreach (Vector32 point in points)
        {
            current = point;
            Vector32 next = sum + current;

            sum = next;
        }
        Vector32 centroid = sum / points.Count;

        float xx = 0;
        float xy = 0, xz = 0, yy = 0, yz = 0, zz = 0;
        foreach (Vector32 point in points)
        {
            offset = point - centroid;

            xx += offset.VectorX * offset.VectorX;
            xy += offset.VectorX * offset.VectorY;
            xz += offset.VectorX * offset.Z;
            yy += offset.VectorY * offset.VectorY;
            yz += offset.VectorY * offset.Z;
            zz += offset.Z * offset.Z;
        }

        // Each det is the covariance minor for one axis. The largest one picks the most stable
        // axis to solve for the normal. Example: (0,0,0), (1,0,0), (0,1,0) give xx = yy = 2/3, xy
        // = -1/3, zz = 0, so detZ = 4/9 - 1/9 = 1/3 and the normal is (0, 0, 1/3) before
        // normalizing.
        float detX = yy * zz - yz * yz;
        float detY = xx * zz - xz * xz;
        float detZ = xx * yy - xy * xy;

        float maxDet = System.Math.Max(detX, System.Math.Max(detY, detZ));
        // A maximum at or below zero means the spread has no usable second direction, so no plane
        // is defined.
        if (maxDet <= 0)
        {
            return null;
        }

        Vector32 normal = Vector32.Zero;
        if (maxDet == detX)
        {
            normal = new Vector32(detX, xz * yz - xy * zz, xy * yz - xz * yy);
        }
        else if (maxDet == detY)
        {
            normal = new Vector32(xz * yz - xy * zz, detY, xy * xz - yz * xx);
        }
        else
        {
            normal = new Vector32(xy * yz - xz * yy, xy * xz - yz * xx, detZ);
        }

        return new LightBeam(normal.Normalized(), centroid);
    }

    /// <summary>
    /// Computes the segment where two triangles of the same mesh cross. Triangles that share any
    /// vertex index are skipped, so neighbours that meet along an edge or corner never report a
    /// crossing. That early exit and the plane rejections return null itself, not a tuple, so
    /// callers must check for null before reading Item1.
    /// </summary>
    public static System.Tuple<bool, DimensionLine?> GetTriangleIntersectionSegment(Vector32[] vertices, Triangle first, Triangle second, int firstIndex, int secondIndex)
    {
        for (int index = 0; index < 3; index++)
        {
            if (first.Vertices[index] == second.Vertices[0] ||
                first.Vertices[index] == second.Vertices[1] ||
                first.Vertices[index] == second.Vertices[2])
            {
                return null;
            }
        }

        Vector32 a0 = vertices[first.Vertices[0]];
        Vector32 a1 = vertices[first.Vertices[1]];
        Vector32 a2 = vertices[first.Vertices[2]];

        Vector32 b0 = vertices[second.Vertices[0]];
        Vector32 b1 = vertices[second.Vertices[1]];
        Vector32 b2 = vertices[second.Vertices[2]];

        // If all of first's vertices are on one strict side of second's plane, they cannot cross.
        // A vertex exactly on the plane makes its product zero, so it does not reject.
        Vector32 secondNormal = second.ComputeNormal(vertices);

        LightBeam secondPlane = new LightBeam(secondNormal, b0);
        float distA0 = secondPlane.GetProjection(a0);
        float distA1 = secondPlane.GetProjection(a1);
        float distA2 = secondPlane.GetProjection(a2);
        float productA02 = distA0 * distA2;
        if (distA0 * distA1 > 0.0f && productA02 > 0.0f)
        {
            return null;
        }

        Vector32 firstNormal = first.ComputeNormal(vertices);

        LightBeam firstPlane = new LightBeam(firstNormal, a0);
        float distB0 = firstPlane.GetProjection(b0);
        float distB1 = firstPlane.GetProjection(b1);
        float distB2 = firstPlane.GetProjection(b2);
        float productB02 = distB0 * distB2;
        if (distB0 * distB1 > 0.0f && productB02 > 0.0f)
        {
            return null;
        }

        // Coplanar only by exact zero distance of first's vertices. In that case the result is
        // just whether any vertex of one triangle lies inside the other, with no segment. Edges
        // that cross without a contained vertex give null.
        if (distA0 == 0.0f && distA1 == 0.0f && distA2 == 0.0f)
        {
            if (IsPointInsideTriangle(a0, a1, a2, b0))
            {
                return new System.Tuple<bool, DimensionLine?>(true, null);
            }
            if (IsPointInsideTriangle(a0, a1, a2, b1))
            {
                return new System.Tuple<bool, DimensionLine?>(true, null);
            }
            if (IsPointInsideTriangle(a0, a1, a2, b2))
            {
                return new System.Tuple<bool, DimensionLine?>(true, null);
            }
            if (IsPointInsideTriangle(b0, b1, b2, a0))
            {
                return new System.Tuple<bool, DimensionLine?>(true, null);
            }
            if (IsPointInsideTriangle(b0, b1, b2, a1))
            {
                return new System.Tuple<bool, DimensionLine?>(true, null);
            }
            if (IsPointInsideTriangle(b0, b1, b2, a2))
            {
                return new System.Tuple<bool, DimensionLine?>(true, null);
            }

            return null;
        }

        // The planes meet along a line parallel to the cross product of the normals. Projecting
        // onto this direction turns each triangle's cut into a 1D interval that can be compared by
        // value.
        Vector32 direction = Vector32.Cross(firstNormal, secondNormal);
        float projA0 = Vector32.Dot(direction, a0);
        float projA1 = Vector32.Dot(direction, a1);
        float projA2 = Vector32.Dot(direction, a2);


        float startA = 0.0f, endA = 0.0f;
        Vector32 pointA0 = Vector32.Zero, pointA1 = Vector32.Zero;
        // Picks the vertex that sits alone on one side of second's plane. Both of its edges then
        // cross the plane. The crossing lies at t = d_lone / (d_lone - d_other) along each edge.
        // Example: d0 = 2, d1 = -1 gives t = 2/3 from a0 toward a1.
        if ((distA0 >= 0.0f && distA1 <= 0.0f && distA2 <= 0.0f) || (distA0 <= 0.0f && distA1 >= 0.0f && distA2 >= 0.0f))
        {
            startA = projA0 + (projA1 - projA0) * distA0 / (distA0 - distA1);
            endA = projA0 + (projA2 - projA0) * distA0 / (distA0 - distA2);

            pointA0 = a0 + (a1 - a0) * distA0 / (distA0 - distA1);
            pointA1 = a0 + (a2 - a0) * distA0 / (distA0 - distA2);
        }
        else if ((distA0 <= 0.0f && distA1 >= 0.0f && distA2 <= 0.0f) || (distA0 >= 0.0f && distA1 <= 0.0f && distA2 >= 0.0f))
        {
            startA = projA1 + (projA0 - projA1) * distA1 / (distA1 - distA0);
            endA = projA1 + (projA2 - projA1) * distA1 / (distA1 - distA2);

            pointA0 = a1 + (a0 - a1) * distA1 / (distA1 - distA0);
            pointA1 = a1 + (a2 - a1) * distA1 / (distA1 - distA2);
        }
        else
        {
            startA = projA2 + (projA0 - projA2) * distA2 / (distA2 - distA0);
            endA = projA2 + (projA1 - projA2) * distA2 / (distA2 - distA1);

            pointA0 = a2 + (a0 - a2) * distA2 / (distA2 - distA0);
            pointA1 = a2 + (a1 - a2) * distA2 / (distA2 - distA1);
        }

        float projB0 = Vector32.Dot(direction, b0);
        float projB1 = Vector32.Dot(direction, b1);
        float projB2 = Vector32.Dot(direction, b2);


        float startB = 0.0f, endB = 0.0f;
        Vector32 pointB0 = Vector32.Zero, pointB1 = Vector32.Zero;
        if ((distB0 >= 0.0f && distB1 <= 0.0f && distB2 <= 0.0f) || (distB0 <= 0.0f && distB1 >= 0.0f && distB2 >= 0.0f))
        {
            startB = projB0 + (projB1 - projB0) * distB0 / (distB0 - distB1);
            endB = projB0 + (projB2 - projB0) * distB0 / (distB0 - distB2);

            pointB0 = b0 + (b1 - b0) * distB0 / (distB0 - distB1);
            pointB1 = b0 + (b2 - b0) * distB0 / (distB0 - distB2);
        }
        else if ((distB0 <= 0.0f && distB1 >= 0.0f && distB2 <= 0.0f) || (distB0 >= 0.0f && distB1 <= 0.0f && distB2 >= 0.0f))
        {
            startB = projB1 + (projB0 - projB1) * distB1 / (distB1 - distB0);
            endB = projB1 + (projB2 - projB1) * distB1 / (distB1 - distB2);

            pointB0 = b1 + (b0 - b1) * distB1 / (distB1 - distB0);
            pointB1 = b1 + (b2 - b1) * distB1 / (distB1 - distB2);
        }
        else
        {
            startB = projB2 + (projB0 - projB2) * distB2 / (distB2 - distB0);
            endB = projB2 + (projB1 - projB2) * distB2 / (distB2 - distB1);

            pointB0 = b2 + (b0 - b2) * distB2 / (distB2 - distB0);
            pointB1 = b2 + (b1 - b2) * distB2 / (distB2 - distB1);
        }

        // Orders each interval so that start <= end. The 3D end points are swapped together with
        // the scalars, so pointX0 always matches startX.
        if (startA > endA)
        {
            float swapValueA = endA;
            var swapPointA = pointA1;
            endA = startA;
            pointA1 = pointA0;
            startA = swapValueA;
            pointA0 = swapPointA;
        }
        if (startB > endB)
        {
            float swapValueB = endB;
            var swapPointB = pointB1;
            endB = startB;
            pointB1 = pointB0;
            startB = swapValueB;
            pointB0 = swapPointB;
        }

        // The overlap tests are strict, so intervals that only share an end point, or are exactly
        // equal, fall through to the final no-crossing result. Each branch returns the inner pair
        // of end points as the common segment.
        if (startB > startA && startB < endA)
        {
            if (endB > endA)
            {
                return new System.Tuple<bool, DimensionLine?>(true, new DimensionLine(pointB0, pointA1, SkiaSharp.SKColors.Red, null, 4.0f));
            }
            return new System.Tuple<bool, DimensionLine?>(true, new DimensionLine(pointB0, pointB1, SkiaSharp.SKColors.Red, null, 4.0f));
        }
        if (endB > startA && endB < endA)
        {
            if (startB > startA)
            {
                return new System.Tuple<bool, DimensionLine?>(true, new DimensionLine(pointB0, pointB1, SkiaSharp.SKColors.Red, null, 4.0f));
            }
            return new System.Tuple<bool, DimensionLine?>(true, new DimensionLine(pointA0, pointB1, SkiaSharp.SKColors.Red, null, 4.0f));
        }
        if (endB > endA && startB < startA)
        {
            return new System.Tuple<bool, DimensionLine?>(true, new DimensionLine(pointA0, pointA1, SkiaSharp.SKColors.Red, null, 4.0f));
        }

        return null;
    }

    /// <summary>
    /// Tests one triangle against a finite cylinder. The cylinder is given by its center, axis,
    /// radius and full length. The triangle is expressed in a frame whose Z component runs
    /// along the axis. The parts of its edges within the axial slab [-length/2, length/2] are then
    /// compared, in the cross-section plane, with the radius.
    /// </summary>
    public static bool TestEdgeAgainstBox(Vector32 center, Vector32 axis, float radius, float length, Vector32 v0, Vector32 v1, Vector32 v2)
    {
        axis = axis.Normalized();
        // Crossing the axis with a parallel helper would give a zero vector, so Up is replaced
        // when the axis equals it or its opposite exactly.
        Vector32 helper = Vector32.Up;
        if (axis == Vector32.Up || axis == Vector32.Zero - Vector32.Up)
        {
            helper = Vector32.Front;
        }

        Vector32 sideAxis = Vector32.Cross(axis, helper).Normalized();
        Vector32 upAxis = Vector32.Cross(sideAxis, axis).Normalized();

        Vector32 local0 = new Vector32();
        local0.VectorX = Vector32.Dot(sideAxis, v0 - center);
        local0.VectorY = Vector32.Dot(upAxis, v0 - center);
        local0.Z = Vector32.Dot(axis, v0 - center);

        Vector32 local1 = new Vector32();
        local1.VectorX = Vector32.Dot(sideAxis, v1 - center);
        local1.VectorY = Vector32.Dot(upAxis, v1 - center);
        local1.Z = Vector32.Dot(axis, v1 - center);

        Vector32 local2 = new Vector32();
        local2.VectorX = Vector32.Dot(sideAxis, v2 - center);
        local2.VectorY = Vector32.Dot(upAxis, v2 - center);
        local2.Z = Vector32.Dot(axis, v2 - center);

        // Sorting by axial coordinate lets the branches below reason about lowest <= middle <=
        // highest. ClipSegment relies on this, because it treats Start as the low end and End as
        // the high end.
        System.Collections.Generic.List<Vector32> sorted = System.Linq.Enumerable.ToList(
            System.Linq.Enumerable.OrderBy(new System.Collections.Generic.List<Vector32> { local0, local1, local2 }, b => b.Z));
        Vector32 lowest = sorted[0];
        Vector32 middle = sorted[1];
        Vector32 highest = sorted[2];

        float lowZ = lowest.Z;
        float midZ = middle.Z;
        float highZ = highest.Z;

        float halfLength = length / 2.0f;
        // DistanceToSegment results are compared with radius squared, so the distances are treated
        // as squared values.
        float radiusSquared = radius * radius;
        DimensionLine lowMid = new DimensionLine(lowest, middle, SkiaSharp.SKColors.Black);
        DimensionLine lowHigh = new DimensionLine(lowest, highest, SkiaSharp.SKColors.Black);
        DimensionLine midHigh = new DimensionLine(middle, highest, SkiaSharp.SKColors.Black);

        // Triangle entirely below or entirely above the slab cannot reach the cylinder.
        if (highZ < -halfLength)
        {
            return false;
        }

        if (lowZ > halfLength)
        {
            return false;
        }
        // Triangle wholly inside the slab: the three full edges are tested without clipping. Only
        // edges are tested, so a cylinder that passes through the face's interior without nearing
        // an edge is not reported.
        if (lowZ >= -halfLength && highZ <= halfLength)
        {
            if (GeometryHelpers.DistanceToSegment(lowest.ToVector2(), middle.ToVector2(), Vector2.Zero) <= radiusSquared)
            {
                return true;
            }
            if (GeometryHelpers.DistanceToSegment(middle.ToVector2(), highest.ToVector2(), Vector2.Zero) <= radiusSquared)
            {
                return true;
            }
            if (GeometryHelpers.DistanceToSegment(lowest.ToVector2(), highest.ToVector2(), Vector2.Zero) <= radiusSquared)
            {
                return true;
            }
            return false;
        }

        // Lowest vertex below the slab. The branches split on where the middle and highest
        // vertices fall, so that each edge is clipped to the part that lies inside the slab.
        if (lowZ < -halfLength)
        {
            if (highZ > halfLength)
            {
                if (midZ >= halfLength)
                {
                    DimensionLine lowMidBoth = ClipSegment(lowMid, -halfLength, halfLength);
                    if (GeometryHelpers.DistanceToSegment(lowMidBoth.Start.ToVector2(), lowMidBoth.End.ToVector2(), Vector2.Zero) <= radiusSquared)
                    {
                        return true;
                    }
                    DimensionLine lowHighBoth = ClipSegment(lowHigh, -halfLength, halfLength);
                    if (GeometryHelpers.DistanceToSegment(lowHighBoth.Start.ToVector2(), lowHighBoth.End.ToVector2(), Vector2.Zero) <= radiusSquared)
                    {
                        return true;
                    }
                    return false;
                }
                if (midZ <= -halfLength)
                {
                    DimensionLine lowHighCapped = ClipSegment(lowHigh, -halfLength, halfLength);
                    if (GeometryHelpers.DistanceToSegment(lowHighCapped.Start.ToVector2(), lowHighCapped.End.ToVector2(), Vector2.Zero) <= radiusSquared)
                    {
                        return true;
                    }
                    DimensionLine midHighCapped = ClipSegment(midHigh, -halfLength, halfLength);
                    if (GeometryHelpers.DistanceToSegment(midHighCapped.Start.ToVector2(), midHighCapped.End.ToVector2(), Vector2.Zero) <= radiusSquared)
                    {
                        return true;
                    }
                    return false;
                }

                DimensionLine lowHighMiddle = ClipSegment(lowHigh, -halfLength, halfLength);
                if (GeometryHelpers.DistanceToSegment(lowHighMiddle.Start.ToVector2(), lowHighMiddle.End.ToVector2(), Vector2.Zero) <= radiusSquared)
                {
                    return true;
                }

                DimensionLine lowMidFromBottom = ClipSegment(lowMid, -halfLength, null);
                if (GeometryHelpers.DistanceToSegment(lowMidFromBottom.Start.ToVector2(), lowMidFromBottom.End.ToVector2(), Vector2.Zero) <= radiusSquared)
                {
                    return true;
                }

                DimensionLine midHighToTop = ClipSegment(midHigh, null, halfLength);
                if (GeometryHelpers.DistanceToSegment(midHighToTop.Start.ToVector2(), midHighToTop.End.ToVector2(), Vector2.Zero) <= radiusSquared)
                {
                    return true;
                }
                return false;
            }
            if (highZ > -halfLength)
            {
                if (midZ <= -halfLength)
                {
                    DimensionLine lowHighFromBottom = ClipSegment(lowHigh, -halfLength, null);
                    if (GeometryHelpers.DistanceToSegment(lowHighFromBottom.Start.ToVector2(), lowHighFromBottom.End.ToVector2(), Vector2.Zero) <= radiusSquared)
                    {
                        return true;
                    }
                    DimensionLine midHighFromBottom = ClipSegment(midHigh, -halfLength, null);
                    if (GeometryHelpers.DistanceToSegment(midHighFromBottom.Start.ToVector2(), midHighFromBottom.End.ToVector2(), Vector2.Zero) <= radiusSquared)
                    {
                        return true;
                    }
                    return false;
                }

                {
                    // The middle vertex is inside the slab here and the highest is too, since
                    // highZ > halfLength was handled above. So the middle-highest edge needs no
                    // clipping.
                    DimensionLine lowMidAboveBottom = ClipSegment(lowMid, -halfLength, null);
                    if (GeometryHelpers.DistanceToSegment(lowMidAboveBottom.Start.ToVector2(), lowMidAboveBottom.End.ToVector2(), Vector2.Zero) <= radiusSquared)
                    {
                        return true;
                    }
                    DimensionLine lowHighAboveBottom = ClipSegment(lowHigh, -halfLength, null);
                    if (GeometryHelpers.DistanceToSegment(lowHighAboveBottom.Start.ToVector2(), lowHighAboveBottom.End.ToVector2(), Vector2.Zero) <= radiusSquared)
                    {
                        return true;
                    }
                    if (GeometryHelpers.DistanceToSegment(middle.ToVector2(), highest.ToVector2(), Vector2.Zero) <= radiusSquared)
                    {
                        return true;
                    }
                    return false;
                }
            }
            return false;
        }

        // Lowest vertex inside the slab and highest above it, since the earlier case took highZ <=
        // halfLength. Edges are clipped only at the top.
        if (lowZ < halfLength)
        {
            if (midZ >= halfLength)
            {
                DimensionLine lowMidToTop = ClipSegment(lowMid, null, halfLength);
                if (GeometryHelpers.DistanceToSegment(lowMidToTop.Start.ToVector2(), lowMidToTop.End.ToVector2(), Vector2.Zero) <= radiusSquared)
                {
                    return true;
                }
                DimensionLine lowHighToTop = ClipSegment(lowHigh, null, halfLength);

                if (GeometryHelpers.DistanceToSegment(lowHighToTop.Start.ToVector2(), lowHighToTop.End.ToVector2(), Vector2.Zero) <= radiusSquared)
                {
                    return true;
                }
                return false;
            }
            DimensionLine lowHighBelowTop = ClipSegment(lowHigh, null, halfLength);
            if (GeometryHelpers.DistanceToSegment(lowHighBelowTop.Start.ToVector2(), lowHighBelowTop.End.ToVector2(), Vector2.Zero) <= radiusSquared)
            {
                return true;
            }
            DimensionLine midHighBelowTop = ClipSegment(midHigh, null, halfLength);

            if (GeometryHelpers.DistanceToSegment(midHighBelowTop.Start.ToVector2(), midHighBelowTop.End.ToVector2(), Vector2.Zero) <= radiusSquared)
            {
                return true;
            }
            if (GeometryHelpers.DistanceToSegment(lowest.ToVector2(), middle.ToVector2(), Vector2.Zero) <= radiusSquared)
            {
                return true;
            }
            return false;
        }

        return false;
    }

    /// <summary>
    /// Moves Start up to minZ and End down to maxZ along the segment. A null bound leaves that end
    /// as it is. Start is assumed to be the lower end in Z, as the z-sorted segments built in
    /// TestEdgeAgainstBox provide.
    /// </summary>
    public static DimensionLine ClipSegment(DimensionLine line, float? minZ, float? maxZ)
    {
        Vector32 direction = (line.End - line.Start).Normalized();

        float boundary;
        if (minZ.HasValue && minZ > (boundary = line.Start.Z))
        {
            float startShift = minZ.Value - line.Start.Z;

            line.Start = line.Start + direction * (startShift / direction.Z);
        }
        if (maxZ.HasValue && maxZ < (boundary = line.End.Z))
        {
            float endShift = line.End.Z - maxZ.Value;

            line.End = line.End - direction * (endShift / direction.Z);
        }

        return line;
    }

    /// <summary>
    /// Quick accept if the center or either end cap's center lies in the box. Otherwise the box
    /// corners go into the cylinder frame, and each face is tested as two triangles through
    /// TestEdgeAgainstBox.
    /// </summary>
    public static bool CylinderIntersectsBox(Vector32 center, Vector32 axis, float radius, float length, AxisAlignedBox box)
    {
        Vector32 bottom = center - axis * length / 2.0f;
        Vector32 top = center + axis * length / 2.0f;

        Vector32 size;

        int index;
        float minZ, maxZ;

        if (box.Visit(center))
        {
            return true;
        }
        if (box.Visit(bottom))
        {
            return true;
        }
        if (box.Visit(top))
        {
            return true;
        }

        size = box.BoxMax - box.BoxMin;

        Vector32[] corners = new Vector32[8];
        // Corners 0-3 form the BoxMin face at the low Z value, counter-wise from BoxMin.
        // Corners 4-7 sit above them in the same order. The faces table below indexes this order,
        // so reordering the corners breaks the faces.
        corners[0] = box.BoxMin;
        corners[1] = box.BoxMin + new Vector32(size.VectorX, 0, 0);
        corners[2] = box.BoxMin + new Vector32(size.VectorX, size.VectorY, 0);
        corners[3] = box.BoxMin + new Vector32(0, size.VectorY, 0);
        corners[4] = box.BoxMin + new Vector32(0, 0, size.Z);
        corners[5] = box.BoxMin + new Vector32(size.VectorX, 0, size.Z);
        corners[6] = box.BoxMax;
        corners[7] = box.BoxMin + new Vector32(0, size.VectorY, size.Z);

        Vector32 crossed = Vector32.Cross(center + Vector32.Up, axis);
        Vector32 sideAxis = crossed.Normalized();

        crossed = Vector32.Cross(sideAxis, axis);
        Vector32 upAxis = crossed.Normalized();

        // Tracks the range of axial coordinates over the corners. If the whole box lies beyond
        // either end of the cylinder, no face test is needed.
        minZ = float.MaxValue;
        maxZ = float.MinValue;

        float halfLength = length / 2.0f;
        Vector32[] worldCorners = (Vector32[])corners.Clone();
        for (index = 0; index < 8; index++)
        {
            Vector32 corner = corners[index];

            corners[index].VectorX = Vector32.Dot(sideAxis, corner - center);
            corners[index].VectorY = Vector32.Dot(upAxis, corner - center);
            corners[index].Z = Vector32.Dot(axis, corner - center);

            if (corners[index].Z < minZ)
            {
                minZ = corners[index].Z;
            }
            if (corners[index].Z > maxZ)
            {
                maxZ = corners[index].Z;
            }
        }

        if (minZ > halfLength)
        {
            return false;
        }
        if (maxZ < -halfLength)
        {
            return false;
        }

        // Twelve triangles, two for each of the six box faces, built from the corner order above.
        int[,] faces = { { 0, 1, 5 }, { 0, 5, 4 }, { 1, 6, 5 }, { 1, 2, 6 }, { 2, 7, 6 }, { 2, 3, 7 }, { 3, 7, 4 }, { 3, 4, 0 }, { 4, 5, 6 }, { 4, 6, 7 }, { 0, 3, 2 }, { 0, 2, 1 } };

        for (index = 0; index < 12; index++)
        {
            if (TestEdgeAgainstBox(center, axis, radius, length, worldCorners[faces[index, 0]], worldCorners[faces[index, 1]], worldCorners[faces[index, 2]]))
            {
                return true;
            }
        }

        return false;
    }


    /// <summary>
    /// Same crossing computation as GetTriangleIntersectionSegment, but the two triangles index
    /// separate vertex arrays and there is no shared-vertex skip. No crossing is reported as
    /// (false, null), not null.
    /// </summary>
    public static System.Tuple<bool, DimensionLine?> IntersectFaces(Vector32[] firstVertices, Triangle first, Vector32[] secondVertices, Triangle second)
    {
        Vector32 a0 = firstVertices[first.Vertices[0]];
        Vector32 a1 = firstVertices[first.Vertices[1]];
        Vector32 a2 = firstVertices[first.Vertices[2]];

        Vector32 b0 = secondVertices[second.Vertices[0]];
        Vector32 b1 = secondVertices[second.Vertices[1]];
        Vector32 b2 = secondVertices[second.Vertices[2]];

        Vector32 secondNormal = second.ComputeNormal(secondVertices);

        LightBeam secondPlane = new LightBeam(secondNormal, b0);

        float distA0 = secondPlane.GetProjection(a0);
        float distA1 = secondPlane.GetProjection(a1);
        float distA2 = secondPlane.GetProjection(a2);
        float productA01 = distA0 * distA1;
        float productA02 = distA0 * distA2;

        if (productA01 > 0 && productA02 > 0)
        {
            return new System.Tuple<bool, DimensionLine?>(false, null);
        }

        Vector32 firstNormal = first.ComputeNormal(firstVertices);

        LightBeam firstPlane = new LightBeam(firstNormal, a0);

        float distB0 = firstPlane.GetProjection(b0);
        float distB1 = firstPlane.GetProjection(b1);
        float distB2 = firstPlane.GetProjection(b2);
        float productB01 = distB0 * distB1;

        if (productB01 > 0 && (distB0 * distB2 > 0))
        {
            return new System.Tuple<bool, DimensionLine?>(false, null);
        }

        if (distA0 == 0 && distA1 == 0 && distA2 == 0)
        {
            if (IsPointInsideTriangle(a0, a1, a2, b0))
            {
                return new System.Tuple<bool, DimensionLine?>(true, null);
            }
            if (IsPointInsideTriangle(a0, a1, a2, b1))
            {
                return new System.Tuple<bool, DimensionLine?>(true, null);
            }
            if (IsPointInsideTriangle(a0, a1, a2, b2))
            {
                return new System.Tuple<bool, DimensionLine?>(true, null);
            }
            if (IsPointInsideTriangle(b0, b1, b2, a0))
            {
                return new System.Tuple<bool, DimensionLine?>(true, null);
            }
            if (IsPointInsideTriangle(b0, b1, b2, a1))
            {
                return new System.Tuple<bool, DimensionLine?>(true, null);
            }
            if (IsPointInsideTriangle(b0, b1, b2, a2))
            {
                return new System.Tuple<bool, DimensionLine?>(true, null);
            }
            return new System.Tuple<bool, DimensionLine?>(false, null);
        }

        Vector32 direction = Vector32.Cross(firstNormal, secondNormal);
        float projA0 = Vector32.Dot(direction, a0);
        float projA1 = Vector32.Dot(direction, a1);
        float projA2 = Vector32.Dot(direction, a2);


        float startA = 0.0f;
        float endA = 0.0f;
        Vector32 pointA0 = Vector32.Zero;
        Vector32 pointA1 = Vector32.Zero;

        if ((distA0 >= 0.0f && distA1 <= 0.0f && distA2 <= 0.0f) || (distA0 <= 0.0f && distA1 >= 0.0f && distA2 >= 0.0f))
        {
            startA = projA0 + (projA1 - projA0) * distA0 / (distA0 - distA1);
            endA = projA0 + (projA2 - projA0) * distA0 / (distA0 - distA2);

            pointA0 = a0 + (a1 - a0) * distA0 / (distA0 - distA1);
            pointA1 = a0 + (a2 - a0) * distA0 / (distA0 - distA2);
        }
        else if ((distA0 <= 0.0f && distA1 >= 0.0f && distA2 <= 0.0f) || (distA0 >= 0.0f && distA1 <= 0.0f && distA2 >= 0.0f))
        {
            startA = projA1 + (projA0 - projA1) * distA1 / (distA1 - distA0);
            endA = projA1 + (projA2 - projA1) * distA1 / (distA1 - distA2);

            pointA0 = a1 + (a0 - a1) * distA1 / (distA1 - distA0);
            pointA1 = a1 + (a2 - a1) * distA1 / (distA1 - distA2);
        }
        else
        {
            startA = projA2 + (projA0 - projA2) * distA2 / (distA2 - distA0);
            endA = projA2 + (projA1 - projA2) * distA2 / (distA2 - distA1);

            pointA0 = a2 + (a0 - a2) * distA2 / (distA2 - distA0);
            pointA1 = a2 + (a1 - a2) * distA2 / (distA2 - distA1);
        }

        float projB0, projB1, projB2;
        projB0 = Vector32.Dot(direction, b0);
        projB1 = Vector32.Dot(direction, b1);
        projB2 = Vector32.Dot(direction, b2);

        float startB = 0.0f, endB = 0.0f;

        Vector32 pointB0 = Vector32.Zero;
        Vector32 pointB1 = Vector32.Zero;

        if ((distB0 >= 0.0f && distB1 <= 0.0f && distB2 <= 0.0f) || (distB0 <= 0.0f && distB1 >= 0.0f && distB2 >= 0.0f))
        {
            startB = projB0 + (projB1 - projB0) * distB0 / (distB0 - distB1);
            endB = projB0 + (projB2 - projB0) * distB0 / (distB0 - distB2);

            pointB0 = b0 + (b1 - b0) * distB0 / (distB0 - distB1);
            pointB1 = b0 + (b2 - b0) * distB0 / (distB0 - distB2);
        }
        else if ((distB0 <= 0.0f && distB1 >= 0.0f && distB2 <= 0.0f) || (distB0 >= 0.0f && distB1 <= 0.0f && distB2 >= 0.0f))
        {
            startB = projB1 + (projB0 - projB1) * distB1 / (distB1 - distB0);
            endB = projB1 + (projB2 - projB1) * distB1 / (distB1 - distB2);

            pointB0 = b1 + (b0 - b1) * distB1 / (distB1 - distB0);
            pointB1 = b1 + (b2 - b1) * distB1 / (distB1 - distB2);
        }
        else
        {
            startB = projB2 + (projB0 - projB2) * distB2 / (distB2 - distB0);
            endB = projB2 + (projB1 - projB2) * distB2 / (distB2 - distB1);

            pointB0 = b2 + (b0 - b2) * distB2 / (distB2 - distB0);
            pointB1 = b2 + (b1 - b2) * distB2 / (distB2 - distB1);
        }

        if (startA > endA)
        {
            float swapValueA = endA;
            var swapPointA = pointA1;
            endA = startA;
            pointA1 = pointA0;
            startA = swapValueA;
            pointA0 = swapPointA;
        }
        if (startB > endB)
        {
            float swapValueB = endB;
            var swapPointB = pointB1;
            endB = startB;
            pointB1 = pointB0;
            startB = swapValueB;
            pointB0 = swapPointB;
        }

        if (startB > startA && startB < endA)
        {
            if (endB > endA)
            {
                return new System.Tuple<bool, DimensionLine?>(true, new DimensionLine(pointB0, pointA1, SkiaSharp.SKColors.Red, null, 4.0f));
            }
            return new System.Tuple<bool, DimensionLine?>(true, new DimensionLine(pointB0, pointB1, SkiaSharp.SKColors.Red, null, 4.0f));
        }
        if (endB > startA && endB < endA)
        {
            if (startB > startA)
            {
                return new System.Tuple<bool, DimensionLine?>(true, new DimensionLine(pointB0, pointB1, SkiaSharp.SKColors.Red, null, 4.0f));
            }
            return new System.Tuple<bool, DimensionLine?>(true, new DimensionLine(pointA0, pointB1, SkiaSharp.SKColors.Red, null, 4.0f));
        }
        if (endB > endA && startB < startA)
        {
            return new System.Tuple<bool, DimensionLine?>(true, new DimensionLine(pointA0, pointA1, SkiaSharp.SKColors.Red, null, 4.0f));
        }

        return new System.Tuple<bool, DimensionLine?>(false, null);
    }

    /// <summary>
    /// Same computation again on raw positions. The normals come from the vertex winding, so
    /// flipping one triangle's order negates its normal and the direction, but not whether a
    /// crossing is found. The parameters are passed by ref and are only read, never assigned.
    /// </summary>
    public static System.Tuple<bool, DimensionLine?> IntersectTriangles(ref Vector32 a0, ref Vector32 a1, ref Vector32 a2, ref Vector32 b0, ref Vector32 b1, ref Vector32 b2)
    {
        Vector32 crossed = Vector32.Cross(b1 - b0, b2 - b0);
        Vector32 secondNormal = crossed.Normalized();

        LightBeam secondPlane = new LightBeam(secondNormal, b0);
        float distA0 = secondPlane.GetProjection(a0);
        float distA1 = secondPlane.GetProjection(a1);
        float distA2 = secondPlane.GetProjection(a2);
        float productA02;
        if (distA0 * distA1 > 0 && (productA02 = distA0 * distA2) > 0)
        {
            return new System.Tuple<bool, DimensionLine?>(false, null);
        }

        crossed = Vector32.Cross(a1 - a0, a2 - a0);
        Vector32 firstNormal = crossed.Normalized();

        LightBeam firstPlane = new LightBeam(firstNormal, a0);
        float distB0 = firstPlane.GetProjection(b0);
        float distB1 = firstPlane.GetProjection(b1);
        float distB2 = firstPlane.GetProjection(b2);
        float productB01 = distB0 * distB1;

        if (productB01 > 0.0f && (distB0 * distB2) > 0.0f)
        {
            return new System.Tuple<bool, DimensionLine?>(false, null);
        }

        if (distA0 == 0 && distA1 == 0 && distA2 == 0)
        {
            if (IsPointInsideTriangle(a0, a1, a2, b0))
            {
                return new System.Tuple<bool, DimensionLine?>(true, null);
            }
            if (IsPointInsideTriangle(a0, a1, a2, b1))
            {
                return new System.Tuple<bool, DimensionLine?>(true, null);
            }
            if (IsPointInsideTriangle(a0, a1, a2, b2))
            {
                return new System.Tuple<bool, DimensionLine?>(true, null);
            }
            if (IsPointInsideTriangle(b0, b1, b2, a0))
            {
                return new System.Tuple<bool, DimensionLine?>(true, null);
            }
            if (IsPointInsideTriangle(b0, b1, b2, a1))
            {
                return new System.Tuple<bool, DimensionLine?>(true, null);
            }
            if (IsPointInsideTriangle(b0, b1, b2, a2))
            {
                return new System.Tuple<bool, DimensionLine?>(true, null);
            }
            return new System.Tuple<bool, DimensionLine?>(false, null);
        }

        Vector32 direction = Vector32.Cross(firstNormal, secondNormal);
        float projA0 = Vector32.Dot(direction, a0);
        float projA1 = Vector32.Dot(direction, a1);
        float projA2 = Vector32.Dot(direction, a2);

        float startA = 0.0f;
        float endA = 0.0f;
        Vector32 pointA0 = Vector32.Zero;
        Vector32 pointA1 = Vector32.Zero;

        if ((distA0 >= 0 && distA1 <= 0 && distA2 <= 0) || (distA0 <= 0 && distA1 >= 0 && distA2 >= 0))
        {
            startA = projA0 + (projA1 - projA0) * distA0 / (distA0 - distA1);
            endA = projA0 + (projA2 - projA0) * distA0 / (distA0 - distA2);

            pointA0 = a0 + (a1 - a0) * distA0 / (distA0 - distA1);
            pointA1 = a0 + (a2 - a0) * distA0 / (distA0 - distA2);
        }
        else if ((distA0 <= 0 && distA1 >= 0 && distA2 <= 0) || (distA0 >= 0 && distA1 <= 0 && distA2 >= 0))
        {
            startA = projA1 + (projA0 - projA1) * distA1 / (distA1 - distA0);
            endA = projA1 + (projA2 - projA1) * distA1 / (distA1 - distA2);

            pointA0 = a1 + (a0 - a1) * distA1 / (distA1 - distA0);
            pointA1 = a1 + (a2 - a1) * distA1 / (distA1 - distA2);
        }
        else
        {
            startA = projA2 + (projA0 - projA2) * distA2 / (distA2 - distA0);
            endA = projA2 + (projA1 - projA2) * distA2 / (distA2 - distA1);

            pointA0 = a2 + (a0 - a2) * distA2 / (distA2 - distA0);
            pointA1 = a2 + (a1 - a2) * distA2 / (distA2 - distA1);
        }

        float projB0 = Vector32.Dot(direction, b0);
        float projB1 = Vector32.Dot(direction, b1);
        float projB2 = Vector32.Dot(direction, b2);

        float startB = 0.0f;
        float endB = 0.0f;
        Vector32 pointB0 = Vector32.Zero;
        Vector32 pointB1 = Vector32.Zero;

        if ((distB0 >= 0 && distB1 <= 0 && distB2 <= 0) || (distB0 <= 0 && distB1 >= 0 && distB2 >= 0))
        {
            startB = projB0 + (projB1 - projB0) * distB0 / (distB0 - distB1);
            endB = projB0 + (projB2 - projB0) * distB0 / (distB0 - distB2);

            pointB0 = b0 + (b1 - b0) * distB0 / (distB0 - distB1);
            pointB1 = b0 + (b2 - b0) * distB0 / (distB0 - distB2);
        }
        else if ((distB0 <= 0 && distB1 >= 0 && distB2 <= 0) || (distB0 >= 0 && distB1 <= 0 && distB2 >= 0))
        {
            startB = projB1 + (projB0 - projB1) * distB1 / (distB1 - distB0);
            endB = projB1 + (projB2 - projB1) * distB1 / (distB1 - distB2);

            pointB0 = b1 + (b0 - b1) * distB1 / (distB1 - distB0);
            pointB1 = b1 + (b2 - b1) * distB1 / (distB1 - distB2);
        }
        else
        {
            startB = projB2 + (projB0 - projB2) * distB2 / (distB2 - distB0);
            endB = projB2 + (projB1 - projB2) * distB2 / (distB2 - distB1);

            pointB0 = b2 + (b0 - b2) * distB2 / (distB2 - distB0);
            pointB1 = b2 + (b1 - b2) * distB2 / (distB2 - distB1);
        }

        if (startA > endA)
        {
            float swapValueA = endA;
            var swapPointA = pointA1;
            endA = startA;
            pointA1 = pointA0;
            startA = swapValueA;
            pointA0 = swapPointA;
        }
        if (startB > endB)
        {
            float swapValueB = endB;
            var swapPointB = pointB1;
            endB = startB;
            pointB1 = pointB0;
            startB = swapValueB;
            pointB0 = swapPointB;
        }

        if (startB > startA && startB < endA)
        {
            if (endB > endA)
            {
                return new System.Tuple<bool, DimensionLine?>(true, new DimensionLine(pointB0, pointA1, SkiaSharp.SKColors.Red, null, 4.0f));
            }
            return new System.Tuple<bool, DimensionLine?>(true, new DimensionLine(pointB0, pointB1, SkiaSharp.SKColors.Red, null, 4.0f));
        }
        if (endB > startA && endB < endA)
        {
            if (startB > startA)
            {
                return new System.Tuple<bool, DimensionLine?>(true, new DimensionLine(pointB0, pointB1, SkiaSharp.SKColors.Red, null, 4.0f));
            }
            return new System.Tuple<bool, DimensionLine?>(true, new DimensionLine(pointA0, pointB1, SkiaSharp.SKColors.Red, null, 4.0f));
        }
        if (endB > endA && startB < startA)
        {
            return new System.Tuple<bool, DimensionLine?>(true, new DimensionLine(pointA0, pointA1, SkiaSharp.SKColors.Red, null, 4.0f));
        }

        return new System.Tuple<bool, DimensionLine?>(false, null);
    }

    /// <summary>
    /// True when the two triangles' crossing segments overlap along the line where the two planes
    /// meet. Touching intervals count as overlap because the comparisons are strict. Coplanar or
    /// merely touching triangles return false, since ComputeTriangleInterval rejects them.
    /// </summary>
    public static bool TrianglesOverlap(ref Vector32 a0, ref Vector32 a1, ref Vector32 a2, ref Vector32 b0, ref Vector32 b1, ref Vector32 b2)
    {
        if (!ComputeTriangleInterval(ref a0, ref a1, ref a2, ref b0, ref b1, ref b2, out Vector32 segmentB0, out Vector32 segmentB1, out Vector32 normalA))
        {
            return false;
        }
        if (!ComputeTriangleInterval(ref b0, ref b1, ref b2, ref a0, ref a1, ref a2, out Vector32 segmentA0, out Vector32 segmentA1, out Vector32 normalB))
        {
            return false;
        }

        Vector32 lineDirection;
        Vector32.Cross(ref normalA, ref normalB, out lineDirection);
        lineDirection.Normalize();

        // Projecting relative to the midpoint of the four segment ends keeps the projected values
        // small. Only their order matters, so shifting the origin changes no result.
        Vector32 center = 0.25f * (segmentB0 + segmentB1 + segmentA0 + segmentA1);
        Vector32 offset0 = segmentB0 - center;
        Vector32 offset1 = segmentB1 - center;
        Vector32 offset2 = segmentA0 - center;
        Vector32 offset3 = segmentA1 - center;

        float proj0 = Vector32.Dot(ref lineDirection, ref offset0);
        float proj1 = Vector32.Dot(ref lineDirection, ref offset1);
        float proj2 = Vector32.Dot(ref lineDirection, ref offset2);
        float proj3 = Vector32.Dot(ref lineDirection, ref offset3);
        float min01 = proj0 < proj1 ? proj0 : proj1;
        float max01 = proj0 > proj1 ? proj0 : proj1;
        float min23 = proj2 < proj3 ? proj2 : proj3;
        float max23 = proj2 > proj3 ? proj2 : proj3;

        if (max01 < min23)
        {
            return false;
        }
        if (max23 < min01)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Cuts triangle b by the plane of triangle a and returns the segment where b crosses it, plus
    /// a's unit normal. Returns false unless b has at least one vertex strictly on each side. A
    /// triangle that only touches the plane, or lies in it, gives no segment.
    /// </summary>
    public static bool ComputeTriangleInterval(ref Vector32 a0, ref Vector32 a1, ref Vector32 a2, ref Vector32 b0, ref Vector32 b1, ref Vector32 b2, out Vector32 segmentStart, out Vector32 segmentEnd, out Vector32 normal)
    {
        segmentStart = Vector32.Zero;
        segmentEnd = Vector32.Zero;

        Vector32 edge1 = a1 - a0;
        Vector32 edge2 = a2 - a0;

        Vector32.Cross(ref edge1, ref edge2, out normal);
        normal.Normalize();

        float dist0 = normal.VectorX * (b0.VectorX - a0.VectorX) + normal.VectorY * (b0.VectorY - a0.VectorY) + normal.Z * (b0.Z - a0.Z);
        float dist1 = normal.VectorX * (b1.VectorX - a0.VectorX) + normal.VectorY * (b1.VectorY - a0.VectorY) + normal.Z * (b1.Z - a0.Z);
        float dist2 = normal.VectorX * (b2.VectorX - a0.VectorX) + normal.VectorY * (b2.VectorY - a0.VectorY) + normal.Z * (b2.Z - a0.Z);

        int positiveCount = 0;
        int negativeCount = 0;
        int zeroCount = 0;
        if (dist0 > 0.0f)
        {
            positiveCount++;
        }
        if (dist1 > 0.0f)
        {
            positiveCount++;
        }
        if (dist2 > 0.0f)
        {
            positiveCount++;
        }
        if (dist0 < 0.0f)
        {
            negativeCount++;
        }
        if (dist1 < 0.0f)
        {
            negativeCount++;
        }
        if (dist2 < 0.0f)
        {
            negativeCount++;
        }
        if (dist0 == 0.0f)
        {
            zeroCount++;
        }
        if (dist1 == 0.0f)
        {
            zeroCount++;
        }
        if (dist2 == 0.0f)
        {
            zeroCount++;
        }

        // Coplanar, fully one-sided and touching-only cases all end here. A single vertex on the
        // plane with the other two on one side counts as touching and is rejected.
        if (positiveCount == 0 || negativeCount == 0)
        {
            return false;
        }

        if (positiveCount == 2)
        {
            if (dist0 < 0.0f)
            {
                // The point where distance reaches zero between b0 (dist0 < 0) and b1 (dist1 > 0)
                // is (dist1*b0 - dist0*b1)/(dist1 - dist0). Example: dist0 = -1, dist1 = 3 gives
                // (3*b0 + b1)/4, a quarter of the way from b0 to b1. The denominator cannot be
                // zero because the two signs differ.
                segmentStart = (dist1 * b0 - dist0 * b1) / (dist1 - dist0);
                segmentEnd = (dist2 * b0 - dist0 * b2) / (dist2 - dist0);
            }
            else if (dist1 < 0.0f)
            {
                segmentStart = (dist0 * b1 - dist1 * b0) / (dist0 - dist1);
                segmentEnd = (dist2 * b1 - dist1 * b2) / (dist2 - dist1);
            }
            else
            {
                segmentStart = (dist0 * b2 - dist2 * b0) / (dist0 - dist2);
                segmentEnd = (dist1 * b2 - dist2 * b1) / (dist1 - dist2);
            }
        }
        else if (negativeCount == 2)
        {
            if (dist0 > 0.0f)
            {
                segmentStart = (dist1 * b0 - dist0 * b1) / (dist1 - dist0);
                segmentEnd = (dist2 * b0 - dist0 * b2) / (dist2 - dist0);
            }
            else if (dist1 > 0.0f)
            {
                segmentStart = (dist0 * b1 - dist1 * b0) / (dist0 - dist1);
                segmentEnd = (dist2 * b1 - dist1 * b2) / (dist2 - dist1);
            }
            else
            {
                segmentStart = (dist0 * b2 - dist2 * b0) / (dist0 - dist2);
                segmentEnd = (dist1 * b2 - dist2 * b1) / (dist1 - dist2);
            }
        }
        else
        {
            // Reached only with one vertex on the plane and the other two on opposite sides. The
            // segment runs from that vertex to the crossing on the opposite edge.
            if (dist0 == 0.0f)
            {
                segmentStart = b0;
                segmentEnd = (dist2 * b1 - dist1 * b2) / (dist2 - dist1);
            }
            else if (dist1 == 0.0f)
            {
                segmentStart = b1;
                segmentEnd = (dist0 * b2 - dist2 * b0) / (dist0 - dist2);
            }
            else
            {
                segmentStart = b2;
                segmentEnd = (dist1 * b0 - dist0 * b1) / (dist1 - dist0);
            }
        }


        return true;
    }


    /// <summary>
    /// The end points are returned when the projection falls outside the segment. In between, the
    /// distance along the segment comes from Pythagoras using the perpendicular distance. For a
    /// zero-length segment, both dot products are zero, so end is returned.
    /// </summary>
    public static Vector32 ClosestPointOnSegment(Vector32 point, Vector32 start, Vector32 end)
    {
        Vector32 segment = end - start;
        Vector32 toPoint = point - start;
        if (Vector32.Dot(segment, toPoint) < 0d)
        {
            return start;
        }
        if (Vector32.Dot(point - end, segment) >= 0d)
        {
            return end;
        }

        float distance = Vector32.Cross(toPoint, segment).Length() / segment.Length();
        // The perpendicular distance and the distance to start form a right triangle. The
        // remaining side is how far along the segment the closest point lies.
        float along = MathUtil.Sqrt(toPoint.LengthSquared() - distance * distance);

        return start + segment.Normalized() * along;
    }

    /// <summary>
    /// Parametric form of the same query: fraction = dot / |segment|^2, clamped to [0, 1] by the
    /// two early returns.
    /// </summary>
    public static void ClosestPointOnSegment(ref Vector32 point, ref Vector32 start, ref Vector32 end, out Vector32 closest)
    {
        Vector32 segment = end - start;
        Vector32 toPoint = point - start;

        Vector32.Dot(ref segment, ref toPoint, out float dot);

        if (dot < 0d)
        {
            closest = start;
            return;
        }

        float fraction = dot / segment.LengthSquared();
        if (fraction >= 1d)
        {
            closest = end;
            return;
        }

        closest = start + fraction * segment;
    }
    /// <summary>
    /// Returns the true distance, not the squared one. DistanceToSegment below returns squared
    /// values, so the two cannot be swapped without changing the thresholds they are compared with.
    /// </summary>
    public static float DistanceToSegmentRef(ref Vector32 point, ref Vector32 start, ref Vector32 end)
    {
        var segment = end - start;
        var toPoint = point - start;

        var fraction = Vector32.Dot(ref segment, ref toPoint) / segment.LengthSquared();

        if (fraction < 0d)
        {
            return toPoint.Length();
        }

        if (fraction >= 1d)
        {
            var toEnd = point - end;
            return toEnd.Length();
        }

        var projection = start + fraction * segment;
        var toProjection = point - projection;
        return toProjection.Length();
    }

    public static float DistanceToSegment(Vector32 point, Vector32 start, Vector32 end)
    {
        Vector32 segment = end - start;
        Vector32 toPoint = point - start;

        if (Vector32.Dot(segment, toPoint) < 0d)
        {
            return toPoint.LengthSquared();
        }

        Vector32 toEnd = point - end;
        if (Vector32.Dot(toEnd, segment) >= 0d)
        {
            return toEnd.LengthSquared();
        }

        // Returns a squared distance in every branch, unlike DistanceToSegmentRef, so compare the
        // result with a squared radius. Example: point (0,1,0) and segment (0,0,0)-(2,0,0) give a
        // cross product of squared length 4, and 4 / 4 = 1.
        return Vector32.Cross(toPoint, segment).LengthSquared() / segment.LengthSquared();
    }

    /// <summary>
    /// Returns null only when the plane hit lies behind the ray start. A hit outside the triangle
    /// is not rejected, but replaced by the closest point on the triangle. So a non-null result
    /// does not mean the ray passes through the triangle.
    /// </summary>
    public static Vector32? RayTriangleIntersection(Triangle2 triangle, ValueRange ray)
    {
        LightBeam plane = new LightBeam(triangle.GetNormal(), triangle.VertexA);
        float distance = plane.IntersectLine(ray);
        if (distance < 0f)
        {
            return null;
        }

        Vector32 hit = ray.Evaluate(distance);

        if (IsPointInsideVertices([triangle.VertexA, triangle.VertexB, triangle.VertexC], hit))
        {
            return hit;
        }
        return ClosestPointOnTriangle([triangle.VertexA, triangle.VertexB, triangle.VertexC], triangle.GetNormal(), hit);
    }
}
