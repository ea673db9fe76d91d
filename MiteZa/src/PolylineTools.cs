/*
 * Static geometry helpers for lists of 2D and 3D points, most with overloads for Vector2, Vector2d
 * and Vector32. They find the polyline nearest a point, thin points by distance or turn angle,
 * simplify by recursive farthest-point splitting, and subdivide long edges. Other helpers place
 * samples at fixed arc-length steps along a path or a chain of mesh edges, and the mesh-edge
 * version turns those samples into SupportPoint objects appended to a caller's list. Grid and
 * contour helpers intersect polygon edges with evenly spaced axis lines. The methods share no
 * state, and each SimplifyPolyline fills a keep array through its matching private SimplifyRange.
 */
using System;
using System.Collections.Generic;

internal sealed class PolylineTools
{

    /// <summary>
    /// Returns the polyline holding the vertex closest to point, and reports that vertex's index
    /// through nearestIndex; the last skipLast polylines are not searched. Null input, an empty
    /// list, or a skipLast that is not below Count returns null with nearestIndex 0. Because the
    /// test is strict, ties keep the first vertex found. If every scanned polyline is empty,
    /// polylines[0] comes back with index 0.
    /// </summary>
    public static List<Vector2d> FindNearestPolyline(Vector2d point, List<List<Vector2d>> polylines, out int nearestIndex, int skipLast)
    {
        int pointIndex, polylineIndex;
        List<Vector2d> polyline;
        double bestDistance = double.MaxValue;
        nearestIndex = 0;
        if (polylines == null || polylines.Count == 0)
        {
            return null;
        }
        int count = polylines.Count - skipLast;
        if (count <= 0)
        {
            return null;
        }
        List<Vector2d> nearest = polylines[0];
        for (polylineIndex = 0; polylineIndex < count; polylineIndex++)
        {
            polyline = polylines[polylineIndex];
            for (pointIndex = 0; pointIndex < polyline.Count; pointIndex++)
            {
                // Squared length orders distances the same way as length and avoids a square root.
                double distance = (polyline[pointIndex] - point).LengthSquared();
                if (distance < bestDistance)
                {
                    bestDistance = distance;
                    nearest = polyline;
                    nearestIndex = pointIndex;
                }
            }
        }
        return nearest;
    }

    /// <summary>
    /// Keeps the first point, then each point that is at least minDistance from the last point
    /// kept, not from its input neighbour. With minDistance 1 and x positions 0, 0.4, 0.8 and 1.2,
    /// only 0 and 1.2 survive. An empty input is returned as the same instance; any other input
    /// gives a new list.
    /// </summary>
    public static List<Vector2d> RemoveClosePoints(List<Vector2d> points, double minDistance)
    {
        if (points.Count == 0)
        {
            return points;
        }
        List<Vector2d> result = new List<Vector2d>();
        Vector2d last = points[0];
        result.Add(last);
        for (int i = 1; i < points.Count; i++)
        {
            if ((last - points[i]).Length() >= minDistance)
            {
                last = points[i];
                result.Add(points[i]);
            }
        }
        return result;
    }

    /// <summary>
    /// Applies the same rule as the Vector2d overload, in single precision.
    /// </summary>
    public static List<Vector2> RemoveClosePoints(List<Vector2> points, float minDistance)
    {
        if (points.Count == 0)
        {
            return points;
        }
        List<Vector2> result = new List<Vector2>();
        Vector2 last = points[0];
        result.Add(last);
        for (int i = 1; i < points.Count; i++)
        {
            if ((last - points[i]).Length() >= minDistance)
            {
                last = points[i];
                result.Add(points[i]);
            }
        }
        return result;
    }

    /// <summary>
    /// Measures each interior turn as the angle, in degrees, between the direction from the last
    /// kept point and the direction to the next point, using the normalized dot product. A turn
    /// below minAngle counts as flat. An input of exactly two points is returned as the same list.
    /// </summary>
    public static List<Vector2> RemoveFlatPoints(List<Vector2> points, float minAngle)
    {
        if (points.Count == 2)
        {
            return points;
        }
        List<Vector2> result = new List<Vector2>();
        Vector2 last = points[0];
        result.Add(last);
        for (int i = 1; i < points.Count - 1; i++)
        {
            Vector2 toCurrent = points[i] - last;
            Vector2 toNext = points[i + 1] - points[i];
            // Example: from (0,0) through (1,0) to (2,0.01) the turn is about 0.57 degrees, so
            // with minAngle 5 the middle point is flat.
            if (MathUtil.RadToDeg * MathUtil.AcosRad(Vector2.Dot(toCurrent, toNext) / (toCurrent.Length() * toNext.Length())) < minAngle)
            {
                // On a flat point, the loop jumps past the next point and keeps that point instead.
                last = points[i + 1];
                i++;
                result.Add(points[i]);
            }
            else
            {
                last = points[i];
                result.Add(points[i]);
            }
        }
        return result;
    }

    /// <summary>
    /// Treats the input as a ring, so for the last point the outgoing direction goes back to
    /// points[0]. A point is kept only when its turn exceeds minAngle. The incoming direction
    /// always starts at the last kept point, so a run of small turns is measured against a fixed
    /// anchor until the total bend is large enough. The first point is always kept.
    /// </summary>
    public static List<Vector2d> RemoveFlatPoints(List<Vector2d> points, float minAngle, bool closed)
    {
        List<Vector2d> result = new List<Vector2d>();
        Vector2d last = points[0];
        result.Add(last);
        for (int i = 1; i < points.Count; i++)
        {
            int next = i + 1;
            if (i == points.Count - 1)
            {
                next = 0;
            }
            Vector2d toCurrent = points[i] - last;
            Vector2d toNext = points[next] - points[i];
            // The cosine is cast to float before the arc cosine, so the angle has single
            // precision.
            if (MathUtil.RadToDeg * MathUtil.AcosRad((float)(Vector2d.Dot(toCurrent, toNext) / (toCurrent.Length() * toNext.Length()))) > minAngle)
            {
                last = points[i];
                result.Add(points[i]);
            }
        }
        return result;
    }

    /// <summary>
    /// Walks the edges as one continuous path and places a candidate every spacing units of
    /// accumulated length, starting at startOffset. A candidate becomes a SupportPoint appended to
    /// supportPoints when it is more than half a spacing from the previous accepted candidate and
    /// lies above minHeight. The method returns at once when there are no edges or the spacing is
    /// zero, since a zero spacing would never advance nextPosition.
    /// </summary>
    public static void GenerateHatchLines(StlModel model, FoldableMesh mesh, Guid ownerId, bool isPrimary, List<SupportPoint> supportPoints, List<Edge> edges, Vector32[] vertices, Vector32[] transformedVertices, bool checkOverhang, float spacing, float minHeight, float startOffset, float maxDistance)
    {
        if (edges.Count == 0)
        {
            return;
        }
        if (spacing == 0)
        {
            return;
        }
        float edgeLength = 0;
        float travelled = 0;
        var nextPosition = startOffset;
        Vector32 position;
        var fraction = 0f;
        var lastPosition = Vector32.Zero;
        bool skip;
        skip = false;
        Vector32 start;
        SupportPoint support;
        // Stores half the spacing, squared, so it can be compared with LengthSquared without
        // taking a root.
        float minDistanceSquared = spacing / 2 * (spacing / 2);
        Vector32 direction;
        int thirdIndex;
        foreach (Edge edge in edges)
        {
            // start and direction are read only after Resolve has run for this edge with the given
            // mesh and vertex arrays.
            edge.Resolve(mesh, vertices, transformedVertices);
            start = edge.FirstValue;
            direction = edge.SecondValue - start;
            edgeLength = direction.Length();
            skip = false;
            // The else branch indexes the mesh with both source indices, so an edge missing either
            // index, or with a NaN offset, is marked as skipped instead.
            if (edge.FirstSourceIndex == -1 || edge.SecondSourceIndex == -1)
            {
                skip = true;
            }
            else if (CoreExtensions.HasNaN(edge.Offset))
            {
                skip = true;
            }
            else
            {
                Vector32 first = mesh.GetTransformedVertex(edge.FirstSourceIndex);
                Vector32 second = mesh.GetTransformedVertex(edge.SecondSourceIndex);
                thirdIndex = mesh.GetTriangles()[edge.SecondSourceIndex].Indices.SelectOther(edge.FirstIndex, edge.SecondIndex);
                Vector32 third = mesh.GetWorldVertexAt(thirdIndex);
                bool isBelow, isWithin;
                bool isBehind = GeometryHelpers2.IsBehindPlane(ref first, ref start, ref third);
                isBelow = GeometryHelpers2.IsBelowThreshold(ref first, ref second);
                isWithin = GeometryHelpers2.IsWithinDistance(maxDistance, ref first, ref second);
                // When checkOverhang is false, no edge is skipped here; when it is true, an edge
                // is skipped only if all three plane and distance tests pass.
                skip = isBehind && isBelow && isWithin && checkOverhang;
            }
            // Skipped edges still advance nextPosition and travelled, so sampling stays in step
            // along the whole chain. Example: spacing 2, startOffset 1 and edge lengths 3 and 4
            // give positions 1 and 3 on the first edge, then 5 and 7 (fractions 0.5 and 1) on the
            // second. The >= test includes a position that falls exactly on an edge end without
            // repeating it on the next edge.
            while (travelled + edgeLength >= nextPosition)
            {
                fraction = (nextPosition - travelled) / edgeLength;
                position = start + fraction * direction;
                nextPosition += spacing;
                if (!skip)
                {
                    // lastPosition starts at the origin, so a first candidate within half a
                    // spacing of the origin is dropped. The spacing check uses untransformed
                    // coordinates.
                    if ((position - lastPosition).LengthSquared() > minDistanceSquared)
                    {
                        Vector32 transformed = mesh.TransformVertex(ref position);
                        LineStyle style = isPrimary ? LineStyle.Solid : LineStyle.Dashed;
                        // The height test uses the untransformed Z. A candidate below minHeight
                        // adds no support but still updates lastPosition for the spacing check.
                        if (position.Z > minHeight)
                        {
                            // Receives supportPoints.Count taken before the add, which equals the
                            // new entry's position in the list.
                            support = new SupportPoint(model, transformed, edge.Offset, style, ownerId, supportPoints.Count, new List<int> { edge.FirstSourceIndex, edge.SecondSourceIndex });
                            support.UpdateWorldPosition(mesh);
                            supportPoints.Add(support);
                        }
                        lastPosition = position;
                    }
                }
            }
            travelled += edgeLength;
        }
    }

    /// <summary>
    /// Samples at offset, offset + spacing and so on along the accumulated length of the path;
    /// closed adds the segment from the last point back to the first. With skipClose set, a sample
    /// closer than a full spacing to the previous kept sample is dropped, which thins samples
    /// bunched at corners. For example, with spacing 1, samples 0.5 before and 0.5 after a
    /// right-angle corner are about 0.71 apart, so the second is skipped. Fewer than two points or
    /// a zero spacing yield an empty list.
    /// </summary>
    public static List<Vector32> SamplePolylineAtIntervals(List<Vector32> points, float spacing, float offset, bool skipClose, bool closed)
    {
        int i;
        List<Vector32> result = new List<Vector32>();
        if (points.Count < 2)
        {
            return result;
        }
        if (spacing == 0)
        {
            return result;
        }
        float segmentLength = 0;
        float travelled = 0;
        float nextPosition = offset;
        Vector32 sample;
        float fraction = 0;
        sample = Vector32.Zero;
        Vector32 lastSample;
        lastSample = Vector32.Zero;
        var minDistanceSquared = spacing * spacing;
        var segmentCount = closed ? points.Count : points.Count - 1;
        for (i = 0; i < segmentCount; i++)
        {
            var next = ((i + 1) % points.Count);
            Vector32 segment = points[next] - points[i];
            segmentLength = segment.Length();
            while (travelled + segmentLength >= nextPosition)
            {
                fraction = (nextPosition - travelled) / segmentLength;
                // nextPosition advances before the skip test, so continue moves on to the next
                // position instead of repeating this one.
                nextPosition += spacing;
                sample = points[i] + fraction * segment;
                if (skipClose == true && result.Count > 0)
                {
                    if ((lastSample - sample).LengthSquared() < minDistanceSquared)
                    {
                        continue;
                    }
                }
                result.Add(sample);
                lastSample = sample;
            }
            travelled += segmentLength;
        }
        return result;
    }

    /// <summary>
    /// Always treats the points as a closed ring, looping over Count segments with the last one
    /// wrapping to points[0], and keeps every sample without a spacing filter.
    /// </summary>
    public static List<Vector2> SamplePolylineAtIntervals(List<Vector2> points, float spacing, float offset)
    {
        int i;
        List<Vector2> result = new List<Vector2>();
        if (points.Count < 2)
        {
            return result;
        }
        if (spacing == 0)
        {
            return result;
        }
        float segmentLength = 0;
        float travelled = 0;
        float nextPosition = offset;
        float fraction = 0;
        for (i = 0; i < points.Count; i++)
        {
            var next = ((i + 1) % points.Count);
            Vector2 segment = points[next] - points[i];
            segmentLength = segment.Length();
            for (; travelled + segmentLength >= nextPosition;)
            {
                fraction = (nextPosition - travelled) / segmentLength;
                result.Add(points[i] + fraction * segment);
                nextPosition += spacing;
            }
            travelled += segmentLength;
        }
        return result;
    }

    /// <summary>
    /// Returns the points where the edges of the closed polygon cross the lines at whole multiples
    /// of spacing along the chosen axis component. Each edge is ordered so its start has the lower
    /// axis value, and edges with no extent on that axis are skipped. The range is half open, so a
    /// line through an edge's lower end counts and one through its upper end does not. As a result,
    /// a vertex on a line is reported once where the boundary passes through it, twice at a local
    /// minimum and not at all at a local maximum.
    /// </summary>
    public static List<Vector2d> GenerateGridLines(List<Vector2d> points, double spacing, int axis)
    {
        int i;
        int endIndex;
        int startIndex;
        double position;

        List<Vector2d> result = new List<Vector2d>();
        if (points.Count < 2)
        {
            return result;
        }
        for (i = 1; i < points.Count + 1; i++)
        {
            endIndex = i;
            startIndex = i - 1;
            if (i == points.Count)
            {
                endIndex = 0;
                startIndex = points.Count - 1;
            }
            Vector2d segment = points[endIndex] - points[startIndex];
            Vector2d start = points[startIndex];
            Vector2d end = points[endIndex];
            if (segment[axis] != 0)
            {
                if (segment[axis] < 0)
                {
                    segment *= -1;
                    start = points[endIndex];
                    end = points[startIndex];
                }
                for (position = spacing * (int)Math.Ceiling(start[axis] / spacing); position < end[axis]; position += spacing)
                {
                    // Moves along the edge by the length per unit of axis change times the axis
                    // distance. Example: spacing 1, axis 0 and edge (0.5,0) to (2.5,2) start at
                    // position 1 and yield (1,0.5) and (2,1.5).
                    Vector2d crossing = start + segment.Length() / segment[axis] * (position - start[axis]) * segment.Normalized();
                    result.Add(crossing);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// For each polygon edge with a nonzero X extent, adds the point where the edge meets each
    /// vertical line x = origin + k * spacing lying strictly between the edge's X ends, appending
    /// it to contours[k]. Points whose index HasIndex rejects are dropped, so the caller sizes
    /// contours with one list per line. Returns the same contours list it was given, including when
    /// the polygon has fewer than two points.
    /// </summary>
    public static List<List<Vector2d>> GenerateContourLines(List<Vector2d> polygon, double origin, double spacing, List<List<Vector2d>> contours)
    {
        if (polygon.Count < 2)
        {
            return contours;
        }
        for (int i = 1; i < (polygon.Count + 1); i++)
        {
            Vector2d segment;
            double x;
            int endIndex = i;
            int startIndex = i - 1;
            if (i == polygon.Count)
            {
                endIndex = 0;
                startIndex = polygon.Count - 1;
            }
            segment = polygon[endIndex] - polygon[startIndex];
            Vector2d start = polygon[startIndex];
            Vector2d end = polygon[endIndex];
            if (segment.X != 0)
            {
                if (segment.X < 0)
                {
                    segment *= -1;
                    start = polygon[endIndex];
                    end = polygon[startIndex];
                }
                // Snaps x down to the line at or below start.X, matching lineIndex below.
                x = origin + Math.Floor((start.X - origin) / spacing) * spacing;
                int lineIndex = (int)Math.Floor((start.X - origin) / spacing);
                // Example: origin 0, spacing 1 and edge (0.5,0) to (2.5,2) put (1,0.5) in
                // contours[1] and (2,1.5) in contours[2].
                for (; x + spacing < end.X;)
                {
                    x += spacing;
                    lineIndex++;
                    double slope = segment.Y / segment.X;
                    // y is taken from the line through end with the edge's slope.
                    var y = (slope * x + (end.Y - slope * end.X));
                    if (ListExtensions.HasIndex(contours, lineIndex) == true)
                    {
                        contours[lineIndex].Add(new Vector2d(x, y)); ;
                    }
                }
            }
        }
        return contours;
    }

    /// <summary>
    /// Simplifies by recursive farthest-point splitting: a point is kept when it lies more than
    /// tolerance from the line through the current range's ends. Inputs of fewer than four points
    /// are returned as the same list. If the ends lie within half a tolerance of each other, the
    /// path counts as closed, and the second-to-last point replaces the last as the end. Kept
    /// points come back in input order, and keptCount sets the capacity of the result.
    /// </summary>
    public static List<Vector2d> SimplifyPolyline(List<Vector2d> points, float tolerance)
    {
        if (points.Count < 4)
        {
            return points;
        }
        bool[] keep;
        int lastIndex = points.Count - 1;
        keep = new bool[points.Count];
        keep[0] = true;
        keep[lastIndex] = true;
        int i;
        List<Vector2d> result;
        int keptCount;
        keptCount = 2;
        if ((points[0] - points[points.Count - 1]).Length() < 0.5f * tolerance)
        {
            keep[lastIndex] = false;
            lastIndex--;
            keep[lastIndex] = true;
        }
        SimplifyRange(points, 0, lastIndex, tolerance, keep, ref keptCount);
        result = new List<Vector2d>(keptCount);
        for (i = 0; i < keep.Length; i++)
        {
            if (keep[i])
            {
                result.Add(points[i]);
            }
        }
        return result;
    }

    /// <summary>
    /// Finds the inner point with the largest squared distance to the line through the range ends.
    /// If that distance exceeds tolerance squared, the point is marked and both halves are
    /// processed recursively, sharing the split point. farthestIndex stays 0 when no inner point
    /// lies off the line, and that value also stops the split.
    /// </summary>
    private static void SimplifyRange(List<Vector2d> points, int startIndex, int endIndex, float tolerance, bool[] keep, ref int keptCount)
    {
        if (points.Count < 2)
        {
            throw new ArgumentOutOfRangeException(StringPool.GetString(313718458));
        }
        int farthestIndex;
        Vector2d start, current, end;
        int i;
        double maxDistance = 0.0;
        farthestIndex = 0;
        start = points[startIndex];
        current = points[0];
        end = points[endIndex];
        double distance;
        double baseLengthSquared = 0.0;
        distance = 0.0;
        for (i = startIndex + 1; i < endIndex; i++)
        {
            current = points[i];
            baseLengthSquared = (end - start).LengthSquared();
            // Twice the triangle area from the shoelace formula; squaring it and dividing by the
            // squared base gives the squared height. Example: start (0,0), end (4,0) and current
            // (2,1) give 4, then 16 / 16 = 1.
            double doubleArea = Math.Abs(start.X * end.Y + end.X * current.Y + current.X * start.Y - end.X * start.Y - current.X * end.Y - start.X * current.Y);
            distance = doubleArea * doubleArea / baseLengthSquared;
            if (distance > maxDistance)
            {
                farthestIndex = i;
                maxDistance = distance;
            }
        }
        if (maxDistance > tolerance * tolerance && farthestIndex != 0)
        {
            keep[farthestIndex] = true;
            keptCount++;
            SimplifyRange(points, startIndex, farthestIndex, tolerance, keep, ref keptCount);
            SimplifyRange(points, farthestIndex, endIndex, tolerance, keep, ref keptCount);
        }
    }

    /// <summary>
    /// Works like the Vector2d overload, except the ends count as closed only when they are exactly
    /// equal.
    /// </summary>
    public static List<Vector2> SimplifyPolyline(List<Vector2> points, float tolerance)
    {
        if (points.Count < 4)
        {
            return points;
        }
        bool[] keep;
        int lastIndex = points.Count - 1;
        keep = new bool[points.Count];
        keep[0] = true;
        keep[lastIndex] = true;
        int i;
        List<Vector2> result;
        int keptCount;
        keptCount = 2;
        if (points[0] == points[points.Count - 1])
        {
            keep[lastIndex] = false;
            lastIndex--;
            keep[lastIndex] = true;
        }
        SimplifyRange(points, 0, lastIndex, tolerance, keep, ref keptCount);
        result = new List<Vector2>(keptCount);
        for (i = 0; i < keep.Length; i++)
        {
            if (keep[i])
            {
                result.Add(points[i]);
            }
        }
        return result;
    }

    private static void SimplifyRange(List<Vector2> points, int startIndex, int endIndex, float tolerance, bool[] keep, ref int keptCount)
    {
        if (points.Count < 2)
        {
            throw new ArgumentOutOfRangeException(StringPool.GetString(313718458));
        }
        int farthestIndex;
        Vector2 start, current, end;
        int i;
        double maxDistance = 0.0;
        farthestIndex = 0;
        start = points[startIndex];
        current = points[0];
        end = points[endIndex];
        double distance;
        double baseLengthSquared = 0.0;
        distance = 0.0;
        for (i = startIndex + 1; i < endIndex; i++)
        {
            current = points[i];
            baseLengthSquared = (end - start).LengthSquared();
            double doubleArea = Math.Abs(start.X * end.Y + end.X * current.Y + current.X * start.Y - end.X * start.Y - current.X * end.Y - start.X * current.Y);
            distance = doubleArea * doubleArea / baseLengthSquared;
            if (distance > maxDistance)
            {
                farthestIndex = i;
                maxDistance = distance;
            }
        }
        if (maxDistance > tolerance * tolerance && farthestIndex != 0)
        {
            keep[farthestIndex] = true;
            keptCount++;
            SimplifyRange(points, startIndex, farthestIndex, tolerance, keep, ref keptCount);
            SimplifyRange(points, farthestIndex, endIndex, tolerance, keep, ref keptCount);
        }
    }


    /// <summary>
    /// The closing test uses exact equality, as in the Vector2 overload.
    /// </summary>
    public static List<Vector32> SimplifyPolyline(List<Vector32> points, float tolerance)
    {
        if (points.Count < 4)
        {
            return points;
        }
        bool[] keep;
        int lastIndex = points.Count - 1;
        keep = new bool[points.Count];
        keep[0] = true;
        keep[lastIndex] = true;
        int i;
        List<Vector32> result;
        int keptCount;
        keptCount = 2;
        if (points[0] == points[points.Count - 1])
        {
            keep[lastIndex] = false;
            lastIndex--;
            keep[lastIndex] = true;
        }
        SimplifyRange(points, 0, lastIndex, tolerance, keep, ref keptCount);
        result = new List<Vector32>(keptCount);
        for (i = 0; i < keep.Length; i++)
        {
            if (keep[i])
            {
                result.Add(points[i]);
            }
        }
        return result;
    }

    /// <summary>
    /// Unlike the 2D overloads, measures distance to the segment between the range ends, so a point
    /// beyond an end is measured to that end rather than to the extended line.
    /// </summary>
    private static void SimplifyRange(List<Vector32> points, int startIndex, int endIndex, float tolerance, bool[] keep, ref int keptCount)
    {
        if (points.Count < 2)
        {
            throw new ArgumentOutOfRangeException(StringPool.GetString(313718458));
        }
        int farthestIndex;
        Vector32 start, current, end;
        int i;
        double maxDistance = 0;
        farthestIndex = 0;
        start = points[startIndex];
        current = points[0];
        end = points[endIndex];
        double distance = 0.0;
        for (i = startIndex + 1; i < endIndex; i++)
        {
            current = points[i];
            var closest = Intersections.ClosestPointOnSegment(current, start, end);
            distance = (closest - current).LengthSquared();
            if (distance > maxDistance)
            {
                farthestIndex = i;
                maxDistance = distance;
            }
        }
        if (maxDistance > tolerance * tolerance && farthestIndex != 0)
        {
            keep[farthestIndex] = true;
            keptCount++;
            SimplifyRange(points, startIndex, farthestIndex, tolerance, keep, ref keptCount);
            SimplifyRange(points, farthestIndex, endIndex, tolerance, keep, ref keptCount);
        }
    }

    /// <summary>
    /// Returns a new list holding the same elements in order, so adding to or removing from it
    /// leaves the input list unchanged.
    /// </summary>
    public static List<Vector2> CopyWithDefaults(List<Vector2> points)
    {
        Vector2 current;
        List<Vector2> copy = new List<Vector2>(points.Count);
        foreach (Vector2 point in points)
        {
            current = point;
            copy.Add(current);
        }
        return copy;
    }

    /// <summary>
    /// Copies each inner list through CopyWithDefaults, so neither the outer list nor the inner
    /// lists are shared with the input.
    /// </summary>
    public static List<List<Vector2>> CopyNestedPaths(List<List<Vector2>> paths)
    {
        List<Vector2> current;
        List<List<Vector2>> copy = new List<List<Vector2>>(paths.Count);
        foreach (List<Vector2> path in paths)
        {
            current = path;
            copy.Add(CopyWithDefaults(current));
        }
        return copy;
    }

    public static List<Vector2d> CopyWithDefaults(List<Vector2d> points)
    {
        Vector2d current;
        List<Vector2d> copy = new List<Vector2d>(points.Count);
        foreach (Vector2d point in points)
        {
            current = point;
            copy.Add(current);
        }
        return copy;
    }

    public static List<List<Vector2d>> CopyNestedPaths(List<List<Vector2d>> paths)
    {
        List<Vector2d> current;
        List<List<Vector2d>> copy = new List<List<Vector2d>>(paths.Count);
        foreach (List<Vector2d> path in paths)
        {
            current = path;
            copy.Add(CopyWithDefaults(current));
        }
        return copy;
    }

    /// <summary>
    /// Treats the points as a closed ring and emits each point. When the edge to the next point
    /// (wrapping to points[0]) is longer than maxSegmentLength, the inner points of ceil(length /
    /// maxSegmentLength) equal pieces follow it. Example: a length of 2.5 with a maximum of 1 gives
    /// 3 pieces and adds points at 0.833 and 1.667 along the edge. The edge end is not added here,
    /// since it is the next iteration's start.
    /// </summary>
    public static List<Vector2> SubdividePolyline(List<Vector2> points, float maxSegmentLength)
    {
        int i;
        Vector2 current;
        int step;
        List<Vector2> result = new List<Vector2>();
        for (i = 0; i < points.Count; i++)
        {
            current = points[i];
            var next = points[i == points.Count - 1 ? 0 : i + 1];
            float length;
            int pieces;
            Vector2 segment = next - current;
            length = segment.Length();
            result.Add(current);
            segment = next - current;
            Vector2 direction = segment.Normalized();
            if (length > maxSegmentLength)
            {
                pieces = (int)Math.Ceiling((double)(length / maxSegmentLength));
                float pieceLength = length / pieces;
                for (step = 1; step < pieces; step++)
                {
                    result.Add(current + step * (direction * (float)pieceLength));
                }
            }
        }
        return result;
    }
}
