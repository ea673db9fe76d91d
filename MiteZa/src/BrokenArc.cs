/*
 * Triangulates a polygon that may contain holes, using ear clipping, and also provides a progress
 * logger. Triangulate makes the outer loop counter-clockwise and each hole the opposite way, then
 * splices every hole into the outer loop through a bridge edge. The result is one vertex array
 * that is then clipped ear by ear into index triples. BuildTriangles turns those triples into
 * Triangle3 values. Logger writes throttled percentage messages either to the console or to the
 * active overlay's writer.
 */
using System;
using System.Collections.Generic;

internal sealed class DelaunayTriangulator
{
    /// <summary>
    /// Both the polygon array and any hole array with the wrong orientation are reversed in place,
    /// and MergeHoles empties the caller's holes list. The returned Vertices is the polygon array
    /// itself when there are no holes; otherwise it is a new merged array. Each triangle holds
    /// indices into Vertices.
    /// </summary>
    public static MatchResult Triangulate(LongPoint[] polygon, List<LongPoint[]> holes)
    {
        if (!PolygonMath.IsCounterClockwise(polygon))
        {
            PolygonMath.ReverseVertices(polygon);
        }
        if (holes != null && holes.Count > 0)
        {
            foreach (LongPoint[] hole in holes)
            {
                if (PolygonMath.IsCounterClockwise(hole))
                {
                    PolygonMath.ReverseVertices(hole);
                }
            }
            polygon = MergeHoles(polygon, holes);
        }
        // A simple loop of n vertices yields n - 2 triangles, so this capacity fits the usual
        // result.
        List<IntVector3> triangles = new List<IntVector3>(polygon.Length - 2);
        // The three flag arrays are indexed like polygon. A removed vertex keeps its slot, and
        // neighbours are found by skipping removed slots.
        bool[] convex = new bool[polygon.Length];
        bool[] ears = new bool[polygon.Length];
        bool[] removed = new bool[polygon.Length];
        int earCount = 0;
        int remaining = polygon.Length;
        for (int i = 0; i < polygon.Length; i++)
        {
            int prev = (i + polygon.Length - 1) % polygon.Length;
            int next = (i + 1) % polygon.Length;
            convex[i] = IsConvex(polygon, i, prev, next);
        }
        for (int i = 0; i < polygon.Length; i++)
        {
            int prev = (i + polygon.Length - 1) % polygon.Length;
            int next = (i + 1) % polygon.Length;
            if (IsEar(polygon, convex, removed, i, prev, next))
            {
                ears[i] = true;
                earCount++;
            }
        }
        // Clipping stops at three remaining vertices, which become the last triangle below, or
        // earlier if no ear is flagged.
        while (earCount > 0 && remaining > 3)
        {
            // FindEar returns the lowest-index flagged ear, so clipping order follows array order.
            int ear = FindEar(ears, removed);
            int next = NextActive(ear, removed);
            int prev = PreviousActive(ear, removed);
            triangles.Add(new IntVector3(prev, ear, next));
            ears[ear] = false;
            removed[ear] = true;
            remaining--;
            // The neighbour lookups run after the ear is marked removed, so prev and next now link
            // directly to each other.
            int nextPrev = PreviousActive(next, removed);
            int nextNext = NextActive(next, removed);
            int prevPrev = PreviousActive(prev, removed);
            int prevNext = NextActive(prev, removed);
            // Only reflex neighbours are rechecked, because clipping an adjacent ear cannot turn a
            // convex vertex reflex.
            if (!convex[next])
            {
                convex[next] = IsConvex(polygon, next, nextPrev, nextNext);
            }
            if (!convex[prev])
            {
                convex[prev] = IsConvex(polygon, prev, prevPrev, prevNext);
            }
            if (convex[next])
            {
                ears[next] = IsEar(polygon, convex, removed, next, nextPrev, nextNext);
            }
            else
            {
                ears[next] = false;
            }
            if (convex[prev])
            {
                ears[prev] = IsEar(polygon, convex, removed, prev, prevPrev, prevNext);
            }
            else
            {
                ears[prev] = false;
            }
            // The count is rebuilt by a full scan on every pass rather than adjusted
            // incrementally.
            earCount = 0;
            for (int i = 0; i < polygon.Length; i++)
            {
                if (ears[i] && !removed[i])
                {
                    earCount++;
                }
            }
        }
        // The first three vertices not yet removed, in index order, form the final triangle.
        int first = -1;
        int second = -1;
        int third = -1;
        for (int i = 0; i < polygon.Length; i++)
        {
            if (!removed[i])
            {
                if (first == -1)
                {
                    first = i;
                }
                else if (second == -1)
                {
                    second = i;
                }
                else
                {
                    third = i;
                    break;
                }
            }
        }
        triangles.Add(new IntVector3(first, second, third));
        var result = new MatchResult();
        result.Vertices = polygon;
        result.Triangles = triangles;
        return result;
    }
    public static List<Triangle3> BuildTriangles(LongPoint[] polygon, List<LongPoint[]> holes)
    {
        MatchResult triangulation = Triangulate(polygon, holes);
        List<Triangle3> result = new List<Triangle3>(triangulation.Triangles.Count);
        foreach (IntVector3 indices in triangulation.Triangles)
        {
            Triangle3 triangle = new Triangle3(triangulation.Vertices[indices.X], triangulation.Vertices[indices.Y], triangulation.Vertices[indices.Z]);
            result.Add(triangle);
        }
        return result;
    }
    /// <summary>
    /// The orientation test runs on next, prev and index in that order. With the outer loop made
    /// counter-clockwise, a true result marks the vertex as convex.
    /// </summary>
    private static bool IsConvex(LongPoint[] points, int index, int prev, int next)
    {
        return PolygonMath.IsLeftTurn(ref points[next], ref points[prev], ref points[index]);
    }
    private static bool IsEar(LongPoint[] points, bool[] convex, bool[] removed, int index, int prev, int next)
    {
        if (!convex[index])
        {
            return false;
        }
        // Only reflex vertices that are still present and not corners of the candidate triangle
        // are tested. A vertex that lies inside the triangle rules out the ear.
        for (int i = 0; i < points.Length; i++)
        {
            if (!(removed[i] || i == index || i == prev || i == next || convex[i] || !PolygonMath.IsInsideTriangle(ref points[i], ref points[prev], ref points[index], ref points[next])))
            {
                return false;
            }
        }
        return true;
    }
    private static int FindEar(bool[] ears, bool[] removed)
    {
        for (int i = 0; i < ears.Length; i++)
        {
            if (ears[i] && !removed[i])
            {
                return i;
            }
        }
        return -1;
    }
    /// <summary>
    /// Searches forward with wrap-around, and returns -1 when every other slot is removed.
    /// PreviousActive is the mirror image.
    /// </summary>
    private static int NextActive(int index, bool[] removed)
    {
        for (int i = index + 1; i < removed.Length; i++)
        {
            if (!removed[i])
            {
                return i;
            }
        }
        for (int i = 0; i < index; i++)
        {
            if (!removed[i])
            {
                return i;
            }
        }
        return -1;
    }
    private static int PreviousActive(int index, bool[] removed)
    {
        for (int i = index - 1; i >= 0; i--)
        {
            if (!removed[i])
            {
                return i;
            }
        }
        for (int i = removed.Length - 1; i > index; i--)
        {
            if (!removed[i])
            {
                return i;
            }
        }
        return -1;
    }
    /// <summary>
    /// Holes are merged one at a time, each time taking the one whose rightmost point has the
    /// largest X. Each hole can therefore bridge to a boundary that already contains the holes
    /// further right.
    /// </summary>
    private static LongPoint[] MergeHoles(LongPoint[] polygon, List<LongPoint[]> holes)
    {
        LongPoint[] result = polygon;
        while (holes.Count > 0)
        {
            LongPoint rightmost = new LongPoint(long.MinValue, long.MinValue);
            int rightmostIndex = -1;
            int holeIndex = -1;
            for (int i = 0; i < holes.Count; i++)
            {
                int index = PolygonMath.FindRightmostLowIndex(holes[i]);
                LongPoint candidate = holes[i][index];
                // On equal X the lower Y wins, matching how FindRightmostLowIndex is used for each
                // hole.
                if (candidate.X > rightmost.X || (candidate.X == rightmost.X && candidate.Y < rightmost.Y))
                {
                    holeIndex = i;
                    rightmost = candidate;
                    rightmostIndex = index;
                }
                // This throws if even the first hole's point fails to beat the long.MinValue
                // sentinel.
                if (holeIndex == -1)
                {
                    throw new Exception("Can not get rightmost point from hole polygons");
                }
            }
            LongPoint[] hole = holes[holeIndex];
            holes.RemoveAt(holeIndex);
            result = MergeHole(result, hole, ref rightmost, ref rightmostIndex);
        }
        return result;
    }
    /// <summary>
    /// The output layout is polygon[0..bridge], then the hole starting at holeStart, then
    /// hole[holeStart] again, then polygon[bridge..end], so two vertices are duplicated to form the
    /// bridge. Example: 4 outer points, 3 hole points, bridge 1, holeStart 2 gives p0 p1 h2 h0 h1
    /// h2 p1 p2 p3, which is 9 = 4 + 3 + 2 entries.
    /// </summary>
    private static LongPoint[] MergeHole(LongPoint[] polygon, LongPoint[] hole, ref LongPoint holePoint, ref int holeStart)
    {
        LongPoint[] result = new LongPoint[polygon.Length + hole.Length + 2];
        int bridge = FindBridgeVertex(polygon, ref holePoint);
        // For i below bridge both the prefix slot and a shifted slot are written. The shifted
        // slots are overwritten later by larger i or by the hole loop, so the ascending order is
        // required.
        for (int i = 0; i < polygon.Length; i++)
        {
            if (i < bridge)
            {
                result[i] = polygon[i];
            }
            if (i == bridge)
            {
                result[i] = polygon[i];
                result[i + hole.Length + 2] = polygon[i];
            }
            else
            {
                result[i + hole.Length + 2] = polygon[i];
            }
        }
        int target = bridge + 1;
        for (int i = holeStart; i < hole.Length + holeStart; i++)
        {
            int source = i % hole.Length;
            result[target] = hole[source];
            target++;
        }
        result[target] = hole[holeStart];
        return result;
    }
    /// <summary>
    /// Casts a ray from the hole point toward +X and finds the nearest hit on an edge running
    /// upward in Y. It returns a hit vertex directly. Otherwise it chooses the hit edge's endpoint
    /// with the larger X, or a reflex vertex inside the triangle formed by the point, the hit and
    /// that endpoint.
    /// </summary>
    private static int FindBridgeVertex(LongPoint[] polygon, ref LongPoint holePoint)
    {
        double minDistance = double.MaxValue;
        int edgeStart = -1;
        int edgeEnd = -1;
        bool hitVertex = false;
        LongPoint point = holePoint;
        double distance;
        for (int i = 0; i < polygon.Length; i++)
        {
            int next = (i + 1) % polygon.Length;
            if (PolygonMath.IsRightTurn(ref polygon[i], ref polygon[next], ref point))
            {
                continue;
            }
            // Only edges whose Y span goes from start at or below the point to end at or above it
            // are kept. Horizontal edges are skipped next to avoid dividing by zero.
            if (polygon[i].Y > point.Y || polygon[next].Y < point.Y)
            {
                continue;
            }
            if (polygon[next].Y - polygon[i].Y == 0)
            {
                continue;
            }
            // When the ray passes exactly through a vertex, that vertex itself is the bridge
            // candidate.
            if (polygon[i].Y == point.Y)
            {
                distance = polygon[i].X - point.X;
                if (distance < minDistance)
                {
                    edgeStart = i;
                    minDistance = distance;
                    hitVertex = true;
                }
                continue;
            }
            else if (polygon[next].Y == point.Y)
            {
                distance = polygon[next].X - point.X;
                if (distance < minDistance)
                {
                    edgeStart = next;
                    minDistance = distance;
                    hitVertex = true;
                }
                continue;
            }
            long deltaY = polygon[next].Y - polygon[i].Y;
            long deltaX = polygon[next].X - polygon[i].X;
            long offsetY = point.Y - polygon[i].Y;
            // Interpolates the X where the edge meets the ray's Y. Example: edge (10,0)-(14,8) and
            // point (2,4) give 10 + 4·4/8 = 12, so the distance is 10.
            distance = polygon[i].X + offsetY * deltaX / (double)deltaY - point.X;
            if (distance < minDistance)
            {
                edgeStart = i;
                edgeEnd = next;
                minDistance = distance;
                hitVertex = false;
            }
        }
        if (hitVertex)
        {
            return edgeStart;
        }
        // The hit point is rounded up so it stays on integer coordinates at or beyond the true
        // crossing.
        LongPoint intersection = new LongPoint(point.X + (long)Math.Ceiling(minDistance), point.Y);
        LongPoint edgeStartPoint = polygon[edgeStart];
        int candidate = edgeStart;
        LongPoint corner = point;
        LongPoint cornerB;
        LongPoint cornerC;
        bool useEnd = false;
        // The triangle corners are ordered by which endpoint is picked, so the inclusive
        // containment test sees a consistent winding.
        if (polygon[edgeEnd].X > polygon[edgeStart].X)
        {
            LongPoint edgeEndPoint = polygon[edgeEnd];
            candidate = edgeEnd;
            cornerB = intersection;
            cornerC = edgeEndPoint;
            useEnd = true;
        }
        else
        {
            cornerB = edgeStartPoint;
            cornerC = intersection;
        }
        int best = -1;
        // Only reflex vertices can block the line of sight from the hole point to the endpoint, so
        // convex ones are skipped.
        for (int i = 0; i < polygon.Length; i++)
        {
            if (i == edgeStart || i == edgeEnd)
            {
                continue;
            }
            int prev = (i + polygon.Length - 1) % polygon.Length;
            int next = (i + 1) % polygon.Length;
            if (IsConvex(polygon, i, prev, next))
            {
                continue;
            }
            if (PolygonMath.IsInsideTriangleInclusive(ref polygon[i], ref corner, ref cornerB, ref cornerC))
            {
                if (best == -1)
                {
                    best = i;
                }
                else
                {
                    // Keeps the candidate with the smallest angle to the ray, judged by turn
                    // direction from the hole point. If two candidates are collinear with the
                    // point, the nearer one by squared distance wins.
                    Orientation turn = PolygonMath.GetTurnDirection(ref point, ref polygon[best], ref polygon[i]);
                    if (turn == Orientation.Collinear)
                    {
                        long dxCurrent = point.X - polygon[i].X;
                        long dyCurrent = point.Y - polygon[i].Y;
                        long currentDistance = dxCurrent * dxCurrent + dyCurrent * dyCurrent;
                        long dxBest = point.X - polygon[best].X;
                        long dyBest = point.Y - polygon[best].Y;
                        long bestDistance = dxBest * dxBest + dyBest * dyBest;
                        if (currentDistance < bestDistance)
                        {
                            best = i;
                        }
                    }
                    else if (useEnd && turn == Orientation.CounterClockwise)
                    {
                        best = i;
                    }
                    else if (!useEnd && turn == Orientation.Clockwise)
                    {
                        best = i;
                    }
                }
            }
        }
        if (best > -1)
        {
            return best;
        }
        // With no blocking reflex vertex, the edge endpoint with the larger X is visible and is
        // used.
        return candidate;
    }
}
/// <summary>
/// Writes progress only when the integer percentage rises above the last one written, shared across
/// all callers through static state.
/// </summary>
internal static class Logger
{
    private static int lastPercent = 0;
    private static object syncRoot = new object();
    private static string messageFormat = "{0}. Time = {1}ms; bytes = {2}; triangles = {3};";
    /// <summary>
    /// Logging is suppressed on the UI thread and whenever no overlay is active.
    /// </summary>
    private static bool IsEnabled()
    {
        if (AppBootstrap.UiThreadId == System.Threading.Thread.CurrentThread.ManagedThreadId) return false;
        if (PrintSession.GetActiveOverlay() == null) return false;
        return true;
    }
    /// <summary>
    /// The model's Name fills the sizeId slot, and message is appended after "bytes=".
    /// </summary>
    public static void Write(int current, int total, string message, StlModel model)
    {
        Write(current, total, "sizeId=" + model.Name + " bytes=" + message);
    }
    public static void Write(int current, int total, string message, string sizeId)
    {
        Write(current, total, "sizeId=" + sizeId + " bytes=" + message);
    }
    public static void Write(int current, int total, string message)
    {
        if (!IsEnabled())
        {
            return;
        }
        // A current value below the stored percent resets the throttle, so a restarted run is
        // reported again.
        if (current < lastPercent)
        {
            lastPercent = 0;
        }
        int percent = MathUtil.Percent(current, total);
        if (percent <= lastPercent)
        {
            return;
        }
        // Only the store is locked. The earlier comparison is not, so two threads can both pass
        // it.
        lock (syncRoot)
        {
            lastPercent = percent;
        }
        // The placeholders receive message, percent, current and total in that order, whatever the
        // labels in the format say.
        string text = string.Format(messageFormat, message, percent, current, total);
        // In headless mode text goes to the console. Otherwise it goes to the overlay writer, and
        // only when both the overlay and the writer exist.
        if (AppBootstrap.Headless)
        {
            Console.WriteLine(text);
        }
        else if (PrintSession.GetActiveOverlay() != null && PrintSession.GetActiveOverlay().GetWriter() != null)
        {
            PrintSession.GetActiveOverlay().GetWriter().Invoke(text, current, total, string.Empty);
        }
    }
}
