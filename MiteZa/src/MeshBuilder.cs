/*
 * Triangulates one or more closed outlines plus optional loose points and returns the triangles
 * left after pruning. Each point is inserted in random order into an enclosing super-triangle, and
 * a Link per pending point records which triangle, and possibly which edge, holds it; every split
 * or flip hands those links on to the new triangles. Outline edges missing from the result are
 * forced in by re-triangulating the triangles they cross, and border edges are flagged through the
 * Mark fields. Triangles touching the super-triangle, hole seeds and triangles reached from the
 * boundary are then removed. Every step keeps the neighbor references current on both sides.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

internal sealed class MeshBuilder
{
    /// <summary>
    /// Shared by all calls and never reset, so each stopwatch adds up time over every profiled
    /// call; keys are added once by InitializeTimers.
    /// </summary>
    public static System.Collections.Generic.Dictionary<string, System.Diagnostics.Stopwatch> timers = new System.Collections.Generic.Dictionary<string, System.Diagnostics.Stopwatch>();
    /// <summary>
    /// Set on entry to Triangulate from its argument; while false, StartTimer and StopTimer return
    /// at once and the dictionary is never read.
    /// </summary>
    public static bool profilingEnabled = false;
    /// <summary>
    /// One shared generator chooses the insertion order of points; a random order tends to keep the
    /// insertion and flip work low compared with adversarial sorted input.
    /// </summary>
    private static System.Random random = new System.Random();

    /// <summary>
    /// Dictionary.Add throws on a duplicate key, so this runs only while the dictionary is empty,
    /// which Triangulate checks before calling it.
    /// </summary>
    private static void InitializeTimers()
    {
        timers.Add("triangulationAlgorithmTotal", new System.Diagnostics.Stopwatch());
        timers.Add("createRootTriangle", new System.Diagnostics.Stopwatch());
        timers.Add("addPointsToRootTriangle", new System.Diagnostics.Stopwatch());
        timers.Add("deletePointAndBackUp", new System.Diagnostics.Stopwatch());
        timers.Add("checkDelauney", new System.Diagnostics.Stopwatch());
        timers.Add("checkDelauneyIterativelyForBorderRestoration", new System.Diagnostics.Stopwatch());
        timers.Add("restoreBorders", new System.Diagnostics.Stopwatch());
        timers.Add("cleanUpOfExternalTrianglesTotal", new System.Diagnostics.Stopwatch());
        timers.Add("BuildSuperTriangle", new System.Diagnostics.Stopwatch());
        timers.Add("cutOffExternalTriangles", new System.Diagnostics.Stopwatch());
        timers.Add("propagateRemovedTriangleFlags", new System.Diagnostics.Stopwatch());
        timers.Add("cleanUpOfExternalTrianglesActualDelauney", new System.Diagnostics.Stopwatch());
        timers.Add("cleanUpOfExternalTrianglesOriginal", new System.Diagnostics.Stopwatch());
        timers.Add("cleanUpOfExternalTrianglesPropagate", new System.Diagnostics.Stopwatch());
        timers.Add("cleanUpOfExternalTrianglesDelete", new System.Diagnostics.Stopwatch());
    }

    /// <summary>
    /// When profiling is on, the name must be one added by InitializeTimers, or the dictionary
    /// indexer throws KeyNotFoundException.
    /// </summary>
    private static void StartTimer(string name)
    {
        if (!profilingEnabled)
        {
            return;
        }
        timers[name].Start();
    }

    private static void StopTimer(string name)
    {
        if (!profilingEnabled)
        {
            return;
        }
        timers[name].Stop();
    }

    /// <summary>
    /// Outlines are closed point rings, each with its last point joined back to its first;
    /// extraPoints may be null. Throws InvalidInputException for a self-intersecting outline and
    /// DuplicatePointException for an outline that repeats a point. Outlines are checked before any
    /// point is inserted, so bad input fails without touching the triangle list.
    /// </summary>
    public static System.Collections.Generic.List<Triangle3> Triangulate(System.Collections.Generic.List<LongPoint[]> outlines, System.Collections.Generic.List<LongPoint> extraPoints, bool enableProfiling)
    {
        profilingEnabled = enableProfiling;
        // Timers are created lazily on the first profiled call; later calls reuse the same
        // stopwatches.
        if (profilingEnabled && timers.Count == 0)
        {
            InitializeTimers();
        }
        StartTimer("triangulationAlgorithmTotal");
        StartTimer("addPointsToRootTriangle");

        foreach (LongPoint[] outline in outlines)
        {
            if (PolygonMath.HasSelfIntersection(outline))
            {
                throw new InvalidInputException(StringPool.GetString(313716769));
            }
        }
        foreach (LongPoint[] outline in outlines)
        {
            // Distinct uses the point type's equality, so two entries with the same coordinates
            // make the counts differ; duplicates across different outlines, or in extraPoints, are
            // not checked here.
            bool hasDuplicates = outline.Distinct().Count() != outline.Length;
            if (hasDuplicates)
            {
                throw new DuplicatePointException();
            }
        }
        StopTimer("addPointsToRootTriangle");
        StartTimer("deletePointAndBackUp");

        // A lone triangle outline with extraPoints null is already its own triangulation. An empty
        // but non-null extraPoints list still takes the general path below.
        if (outlines.Count == 1 && outlines[0].Length == 3 && extraPoints == null)
        {
            return new System.Collections.Generic.List<Triangle3>() { new Triangle3(outlines[0][0], outlines[0][1], outlines[0][2]) };
        }

        // Every outline point and every extra point become vertices; outline membership matters
        // again only when border edges are checked.
        System.Collections.Generic.List<LongPoint> points = new System.Collections.Generic.List<LongPoint>();
        foreach (LongPoint[] outline in outlines)
        {
            points.AddRange(outline);
        }
        if (extraPoints != null)
        {
            points.AddRange(extraPoints);
        }

        // The super-triangle encloses every point, so every point starts out inside the one root
        // triangle.
        Triangle3 root = CreateSuperTriangle(points);
        // A planar triangulation of n points has at most about 2n triangles, so this capacity
        // avoids most list growth.
        System.Collections.Generic.List<Triangle3> triangles = new System.Collections.Generic.List<Triangle3>(points.Count * 2 + 100);
        triangles.Add(root);
        System.Collections.Generic.List<Link> links = new System.Collections.Generic.List<Link>();
        // Each link starts with the root as its target and a zero edge index, meaning the point is
        // taken as lying strictly inside; root.Segments holds every pending link so the first
        // split can redistribute them.
        foreach (LongPoint point in points)
        {
            links.Add(new Link(point, root));
        }
        root.Segments.AddRange(links);
        StopTimer("deletePointAndBackUp");

        StartTimer("checkDelauney");
        // Each pass takes a random pending link, inserts its point into the triangle the link
        // currently names, then drops the link; insertion updates the targets of the other pending
        // links.
        while (links.Count > 0)
        {
            int index = random.Next(0, links.Count - 1);
            InsertPoint(triangles, links[index]);
            links.RemoveAt(index);
        }
        StopTimer("checkDelauney");

        StartTimer("checkDelauneyIterativelyForBorderRestoration");
        // FindMissingBorderEdges marks the outline edges that already exist in the triangulation
        // and returns only those that do not, in outline order.
        System.Collections.Generic.List<PointPair> missingEdges = new System.Collections.Generic.List<PointPair>();
        foreach (LongPoint[] outline in outlines)
        {
            missingEdges.AddRange(FindMissingBorderEdges(triangles, outline));
        }
        StopTimer("checkDelauneyIterativelyForBorderRestoration");

        StartTimer("restoreBorders");
        // Scratch bounding box of the current edge, passed by reference to the search helpers; it
        // is recomputed before every use.
        LongPoint min = new LongPoint(0L, 0L);
        LongPoint max = new LongPoint(0L, 0L);
        foreach (PointPair edge in missingEdges)
        {
            min.X = Math.Min(edge.First.X, edge.Second.X);
            min.Y = Math.Min(edge.First.Y, edge.Second.Y);
            max.X = Math.Max(edge.First.X, edge.Second.X);
            max.Y = Math.Max(edge.First.Y, edge.Second.Y);
            // An edge missing earlier may have appeared while an earlier missing edge was
            // restored, so it is looked up again and marked if found.
            bool edgeFound = TryMarkEdge(triangles, ref edge.First, ref edge.Second, ref min, ref max);
            if (edgeFound)
            {
                continue;
            }

            // The triangles whose interiors the missing edge passes through; they form the region
            // that is replaced.
            System.Collections.Generic.List<Triangle3> crossing = FindCrossingTriangles(triangles, edge, ref min, ref max);
            // Border marks on the crossing triangles are lost when those triangles are removed, so
            // their marked edges are collected with the same direction and re-marked on the
            // replacement triangles.
            System.Collections.Generic.List<PointPair> borders = new System.Collections.Generic.List<PointPair>();
            foreach (Triangle3 triangle in crossing)
            {
                if (triangle.MarkAB)
                {
                    borders.Add(new PointPair(triangle.VertexA, triangle.VertexB));
                }
                if (triangle.MarkBC)
                {
                    borders.Add(new PointPair(triangle.VertexB, triangle.VertexC));
                }
                if (triangle.MarkCA)
                {
                    borders.Add(new PointPair(triangle.VertexC, triangle.VertexA));
                }
            }
            // The restored edge itself is marked on the new triangles together with the borders
            // carried over.
            borders.Add(edge);

            System.Collections.Generic.List<LongPoint> upperSide = new System.Collections.Generic.List<LongPoint>();
            System.Collections.Generic.List<LongPoint> lowerSide = new System.Collections.Generic.List<LongPoint>();
            // Splits the crossed region into the chains of vertices on the two sides of the edge;
            // each chain, closed by the edge, is a polygon with no interior vertex.
            CollectPolygonSides(crossing, upperSide, lowerSide, edge);
            LongPoint[] upperPoints = upperSide.ToArray();
            LongPoint[] lowerPoints = lowerSide.ToArray();
            // Each side polygon is triangulated on its own, so the restored edge is a shared edge
            // of the two results.
            System.Collections.Generic.List<Triangle3> upperTriangles = DelaunayTriangulator.BuildTriangles(upperPoints, null);
            System.Collections.Generic.List<Triangle3> lowerTriangles = DelaunayTriangulator.BuildTriangles(lowerPoints, null);

            // A zero doubled area marks a degenerate triangle. The outline is rotated by one place
            // and rebuilt, up to one full turn, stopping at the first result without one; after a
            // full turn the array is back in its first order and the last build is kept.
            if (upperTriangles.Any(triangle => triangle.GetDoubledArea() == 0L))
            {
                for (int i = 0; i < upperSide.Count; i++)
                {
                    PolygonMath.ShiftLeft(upperPoints);
                    upperTriangles = DelaunayTriangulator.BuildTriangles(upperPoints, null);
                    if (!upperTriangles.Any(triangle => triangle.GetDoubledArea() == 0L))
                    {
                        break;
                    }
                }
            }
            if (lowerTriangles.Any(triangle => triangle.GetDoubledArea() == 0L))
            {
                for (int j = 0; j < lowerSide.Count; j++)
                {
                    PolygonMath.ShiftLeft(lowerPoints);
                    lowerTriangles = DelaunayTriangulator.BuildTriangles(lowerPoints, null);
                    if (!lowerTriangles.Any(triangle => triangle.GetDoubledArea() == 0L))
                    {
                        break;
                    }
                }
            }

            // TryMarkEdge marks a border only in the triangle whose winding runs from First to
            // Second, so each border lands on one determined side.
            foreach (PointPair border in borders)
            {
                min.X = Math.Min(border.First.X, border.Second.X);
                min.Y = Math.Min(border.First.Y, border.Second.Y);
                max.X = Math.Max(border.First.X, border.Second.X);
                max.Y = Math.Max(border.First.Y, border.Second.Y);
                TryMarkEdge(upperTriangles, ref border.First, ref border.Second, ref min, ref max);
                TryMarkEdge(lowerTriangles, ref border.First, ref border.Second, ref min, ref max);
            }
            // The crossing triangles are removed before adding, so AddTriangle cannot link a new
            // triangle to one of them; new triangles are linked to the remaining ones and to each
            // other as they are added.
            foreach (Triangle3 triangle in crossing)
            {
                RemoveTriangle(triangles, triangle);
            }
            foreach (Triangle3 triangle in upperTriangles)
            {
                AddTriangle(triangles, triangle);
            }
            foreach (Triangle3 triangle in lowerTriangles)
            {
                AddTriangle(triangles, triangle);
            }
        }
        StopTimer("restoreBorders");

        StartTimer("cleanUpOfExternalTrianglesTotal");
        // Triangles that use a super-triangle vertex lie outside the input's hull and are dropped
        // first.
        RemoveRootTriangles(triangles, root);
        StopTimer("cleanUpOfExternalTrianglesTotal");

        // With no outlines there are no borders to prune by, so the triangulation of the loose
        // points is returned as it is.
        if (outlines.Count > 0)
        {
            StartTimer("BuildSuperTriangle");
            // Removing a seed triangle inside each hole clears its neighbors' back-references,
            // which changes what those neighbors report in the flood below.
            RemoveHoleTriangles(triangles, outlines);
            StopTimer("BuildSuperTriangle");
            StartTimer("propagateRemovedTriangleFlags");
            // Removes triangles reported as boundary triangles, following neighbors until none are
            // left.
            RemoveOuterTriangles(triangles);
            StopTimer("propagateRemovedTriangleFlags");
            StartTimer("cleanUpOfExternalTrianglesActualDelauney");
            // Border marks exist only to guide pruning; they are cleared so the returned triangles
            // carry none.
            foreach (Triangle3 triangle in triangles)
            {
                triangle.ClearMarks();
            }
            StopTimer("cleanUpOfExternalTrianglesActualDelauney");
        }
        StopTimer("triangulationAlgorithmTotal");
        return triangles;
    }

    /// <summary>
    /// Triangles are removed if they share any vertex of the super-triangle; points of the input
    /// can never coincide with those vertices because the super-triangle strictly encloses them.
    /// </summary>
    private static void RemoveRootTriangles(System.Collections.Generic.List<Triangle3> triangles, Triangle3 root)
    {
        // RemoveTriangle edits the list, so the loop runs over a copy to avoid changing the
        // collection being enumerated.
        foreach (Triangle3 triangle in triangles.ToList())
        {
            bool touchesRoot = triangle.HasVertex(ref root.VertexA) || triangle.HasVertex(ref root.VertexB) || triangle.HasVertex(ref root.VertexC);
            if (touchesRoot)
            {
                RemoveTriangle(triangles, triangle);
            }
        }
    }

    /// <summary>
    /// Runs the structural checks in order and throws at the first failure: orientation, degeneracy
    /// and consistency, duplicate triangles, then overlap.
    /// </summary>
    private static void ValidateTriangulation(System.Collections.Generic.List<Triangle3> triangles)
    {
        CheckOrientation(triangles);
        CheckNonDegenerate(triangles);
        CheckNoDuplicateTriangles(triangles);
        CheckNoOverlap(triangles);
    }

    /// <summary>
    /// Compares every pair, so cost is quadratic in the triangle count; two distinct triangle
    /// objects holding the same three vertices are reported.
    /// </summary>
    private static void CheckNoDuplicateTriangles(System.Collections.Generic.List<Triangle3> triangles)
    {
        foreach (Triangle3 triangle in triangles)
        {
            foreach (Triangle3 other in triangles)
            {
                bool sharesAllPoints = triangle != other && triangle.HasVertex(ref other.VertexA) && triangle.HasVertex(ref other.VertexB) && triangle.HasVertex(ref other.VertexC);
                if (sharesAllPoints)
                {
                    throw new System.Exception("non-disjunct triangle creation error: triangles share 3 points ! exiting");
                }
            }
        }
    }

    /// <summary>
    /// Every triangle must turn left from A to B to C; the neighbor wiring and the circumcircle
    /// test in this class rely on one winding for all triangles.
    /// </summary>
    private static void CheckOrientation(System.Collections.Generic.List<Triangle3> triangles)
    {
        foreach (Triangle3 triangle in triangles)
        {
            if (!PolygonMath.IsLeftTurn(ref triangle.VertexA, ref triangle.VertexB, ref triangle.VertexC))
            {
                throw new System.Exception("orientation changed error: triangle has counterclockwise orientation. exiting");
            }
        }
    }

    /// <summary>
    /// Quadratic pairwise check: any edge of one triangle crossing another triangle, or one
    /// triangle lying wholly inside another, is reported.
    /// </summary>
    private static void CheckNoOverlap(System.Collections.Generic.List<Triangle3> triangles)
    {
        foreach (Triangle3 triangle in triangles)
        {
            foreach (Triangle3 other in triangles)
            {
                // Pairs whose bounding boxes are apart cannot overlap and skip the exact tests.
                bool skip = triangle == other || triangle.BoundsMax.X < other.BoundsMin.X || other.BoundsMax.X < triangle.BoundsMin.X || triangle.BoundsMax.Y < other.BoundsMin.Y || other.BoundsMax.Y < triangle.BoundsMin.Y;
                if (skip)
                {
                    continue;
                }
                if (other.IntersectsSegment(new PointPair(triangle.VertexA, triangle.VertexB)))
                {
                    throw new System.Exception("vertice intersection error: 2 points connect to higher triangle if there are unknown bugs, this might be the reason. exiting");
                }
                if (other.IntersectsSegment(new PointPair(triangle.VertexB, triangle.VertexC)))
                {
                    throw new System.Exception("vertice intersection error: 2 points connect to higher triangle if there are unknown bugs, this might be the reason. exiting");
                }
                if (other.IntersectsSegment(new PointPair(triangle.VertexC, triangle.VertexA)))
                {
                    throw new System.Exception("vertice intersection error: 2 points connect to higher triangle if there are unknown bugs, this might be the reason. exiting");
                }
                // A triangle whose three vertices all lie inside or on another triangle is nested
                // in it; with shared edges allowed, this catches overlap that no edge crossing
                // reveals.
                bool insideA = PolygonMath.IsInsideTriangleInclusive(ref other.VertexA, ref triangle.VertexA, ref triangle.VertexB, ref triangle.VertexC);
                bool insideB = PolygonMath.IsInsideTriangleInclusive(ref other.VertexB, ref triangle.VertexA, ref triangle.VertexB, ref triangle.VertexC);
                bool insideC = PolygonMath.IsInsideTriangleInclusive(ref other.VertexC, ref triangle.VertexA, ref triangle.VertexB, ref triangle.VertexC);
                if (insideA & insideB & insideC)
                {
                    throw new System.Exception("point relation error: points can not be part of lower and higher triangle, if there are unknown bugs, this might be the reason. exiting");
                }
            }
        }
    }

    /// <summary>
    /// A zero cross product means collinear vertices; after that pass, each triangle's own
    /// IsConsistent check runs.
    /// </summary>
    private static void CheckNonDegenerate(System.Collections.Generic.List<Triangle3> triangles)
    {
        foreach (Triangle3 triangle in triangles)
        {
            if (PolygonMath.CrossOf(ref triangle.VertexA, ref triangle.VertexB, ref triangle.VertexC) == 0L)
            {
                throw new System.Exception(StringPool.GetString(313717109));
            }
        }
        foreach (Triangle3 triangle in triangles)
        {
            if (!triangle.IsConsistent())
            {
                throw new System.Exception(StringPool.GetString(313717087));
            }
        }
    }

    /// <summary>
    /// Walks the strip of crossing triangles from the one holding edge.First toward edge.Second,
    /// sorting each new vertex by which side of First→Second it lies on. The counter tracks how
    /// many triangles have been visited; the walk uses neighbor links, so the order of the crossing
    /// list does not matter, only its count. For k crossing triangles the two sides together get k
    /// vertices besides the endpoints; with 3 crossing triangles the first step adds 2 vertices,
    /// the middle step 1, the last step adds Second.
    /// </summary>
    private static void CollectPolygonSides(System.Collections.Generic.List<Triangle3> crossing, System.Collections.Generic.List<LongPoint> upperSide, System.Collections.Generic.List<LongPoint> lowerSide, PointPair edge)
    {
        int step = 0;
        Triangle3 current = null;
        while (step < crossing.Count)
        {
            // Both sides start at First; the triangle holding First has its other two vertices on
            // opposite sides of the edge, since the edge passes between them.
            if (step == 0)
            {
                upperSide.Add(edge.First);
                lowerSide.Add(edge.First);
                Triangle3 first = crossing.FirstOrDefault(triangle => triangle.HasVertex(ref edge.First));
                if (first == null)
                {
                    throw new System.Exception("vertice search error: could not find surrounding triangle of non delaunay point");
                }
                LongPoint left;
                LongPoint right;
                first.GetOtherVertices(ref edge.First, out left, out right);
                // The vertex left of First→Second goes to the upper side; the walk moves to the
                // next triangle across the edge joining the two side vertices.
                if (PolygonMath.IsLeftTurn(ref edge.First, ref edge.Second, ref left))
                {
                    upperSide.Add(left);
                    lowerSide.Add(right);
                    current = first.FindNeighborByVertex(ref right);
                }
                else
                {
                    upperSide.Add(right);
                    lowerSide.Add(left);
                    current = first.FindNeighborByVertex(ref left);
                }
                step++;
            }
            else if (step > 0 && step < crossing.Count - 1)
            {
                LongPoint lastUpper = upperSide[upperSide.Count - 1];
                LongPoint lastLower = lowerSide[lowerSide.Count - 1];
                LongPoint next = current.GetRemainingVertex(ref lastUpper, ref lastLower);
                if (PolygonMath.IsLeftTurn(ref edge.First, ref edge.Second, ref next))
                {
                    upperSide.Add(next);
                    current = current.FindNeighborByVertex(ref lastLower);
                }
                else
                {
                    lowerSide.Add(next);
                    current = current.FindNeighborByVertex(ref next);
                }
                step++;
            }
            else if (step == crossing.Count - 1)
            {
                upperSide.Add(edge.Second);
                lowerSide.Add(edge.Second);
                step++;
            }
        }
        // Reversing the upper chain makes it run from Second back to First, so both chains, each
        // closed by the edge, trace their polygon with the interior on the same side.
        upperSide.Reverse();
    }

    /// <summary>
    /// For each outline that is not counter-clockwise and has a kernel point, the first triangle
    /// containing that point is taken as a seed. Seeds are collected first and removed after, so
    /// the scan of the list is not disturbed by the removals.
    /// </summary>
    private static void RemoveHoleTriangles(System.Collections.Generic.List<Triangle3> triangles, System.Collections.Generic.List<LongPoint[]> outlines)
    {
        System.Collections.Generic.List<Triangle3> seeds = new System.Collections.Generic.List<Triangle3>(0);
        foreach (LongPoint[] outline in outlines)
        {
            LongPoint kernelPoint = default;
            // An outline with no kernel point found gets no seed.
            bool skip = PolygonMath.IsCounterClockwise(outline) || !PolygonMath.TryFindKernelPoint(outline, out kernelPoint);
            if (skip)
            {
                continue;
            }
            // An inclusive test means a kernel point on a shared edge picks whichever containing
            // triangle comes first in the list.
            foreach (Triangle3 triangle in triangles)
            {
                if (PolygonMath.IsInsideTriangleInclusive(ref kernelPoint, ref triangle.VertexA, ref triangle.VertexB, ref triangle.VertexC))
                {
                    seeds.Add(triangle);
                    break;
                }
            }
        }
        foreach (Triangle3 seed in seeds)
        {
            RemoveTriangle(triangles, seed);
        }
    }

    /// <summary>
    /// Breadth-first removal: starts from every triangle reporting itself a boundary triangle and,
    /// after each removal, queues each neighbor that now reports the same. The removed triangle
    /// keeps its own neighbor fields, which is what lets its neighbors be read after removal.
    /// </summary>
    private static void RemoveOuterTriangles(System.Collections.Generic.List<Triangle3> triangles)
    {
        System.Collections.Generic.Queue<Triangle3> triangleQueue = new System.Collections.Generic.Queue<Triangle3>();
        foreach (Triangle3 triangle in triangles)
        {
            if (triangle.IsBoundaryTriangle())
            {
                triangleQueue.Enqueue(triangle);
            }
        }
        // A triangle can be queued more than once; List.Remove on a triangle already gone leaves
        // the list unchanged.
        while (triangleQueue.Count > 0)
        {
            Triangle3 current = triangleQueue.Dequeue();
            RemoveTriangle(triangles, current);
            if (current.NeighborAB != null && current.NeighborAB.IsBoundaryTriangle())
            {
                triangleQueue.Enqueue(current.NeighborAB);
            }
            if (current.NeighborBC != null && current.NeighborBC.IsBoundaryTriangle())
            {
                triangleQueue.Enqueue(current.NeighborBC);
            }
            if (current.NeighborCA != null && current.NeighborCA.IsBoundaryTriangle())
            {
                triangleQueue.Enqueue(current.NeighborCA);
            }
        }
    }

    /// <summary>
    /// Marks every outline edge that exists in the triangulation, without reporting missing ones.
    /// Edge j runs from point j to point j+1, and the last point wraps to index 0.
    /// </summary>
    private static void MarkBorderEdges(System.Collections.Generic.List<Triangle3> triangles, LongPoint[] outline)
    {
        StartTimer("cleanUpOfExternalTrianglesOriginal");
        // Each outline edge's bounding box is computed once and reused against every triangle.
        LongPoint[] mins = new LongPoint[outline.Length];
        LongPoint[] maxs = new LongPoint[outline.Length];
        for (int i = 0; i < outline.Length; i++)
        {
            int next = (i + 1) % outline.Length;
            mins[i].X = Math.Min(outline[i].X, outline[next].X);
            mins[i].Y = Math.Min(outline[i].Y, outline[next].Y);
            maxs[i].X = Math.Max(outline[i].X, outline[next].X);
            maxs[i].Y = Math.Max(outline[i].Y, outline[next].Y);
        }
        StopTimer("cleanUpOfExternalTrianglesOriginal");
        for (int j = 0; j < outline.Length; j++)
        {
            int next = (j + 1) % outline.Length;
            foreach (Triangle3 triangle in triangles)
            {
                // Box overlap is a cheap filter; only triangles whose box meets the edge's box are
                // checked for the exact vertices.
                bool overlaps = maxs[j].X >= triangle.BoundsMin.X && maxs[j].Y >= triangle.BoundsMin.Y && triangle.BoundsMax.X >= mins[j].X && triangle.BoundsMax.Y >= mins[j].Y;
                if (!overlaps)
                {
                    continue;
                }
                // The edge is matched only in the triangle's own winding: A→B, B→C or C→A equal to
                // outline[j]→outline[next]. Vertices of a triangle are distinct, so at most one
                // branch can match the start point.
                if (triangle.VertexA.IsSameAs(ref outline[j]))
                {
                    if (triangle.VertexB.IsSameAs(ref outline[next]))
                    {
                        triangle.MarkAB = true;
                    }
                }
                else if (triangle.VertexB.IsSameAs(ref outline[j]))
                {
                    if (triangle.VertexC.IsSameAs(ref outline[next]))
                    {
                        triangle.MarkBC = true;
                    }
                }
                else if (triangle.VertexC.IsSameAs(ref outline[j]) && triangle.VertexA.IsSameAs(ref outline[next]))
                {
                    triangle.MarkCA = true;
                }
            }
        }
    }

    /// <summary>
    /// Same matching as MarkBorderEdges, but it stops at the first triangle carrying each edge and
    /// returns the edges no triangle carries. Each edge is taken in outline direction, so across an
    /// interior edge exactly one of its two triangles can match.
    /// </summary>
    private static System.Collections.Generic.List<PointPair> FindMissingBorderEdges(System.Collections.Generic.List<Triangle3> triangles, LongPoint[] outline)
    {
        StartTimer("cleanUpOfExternalTrianglesOriginal");
        LongPoint[] mins = new LongPoint[outline.Length];
        LongPoint[] maxs = new LongPoint[outline.Length];
        int next;
        for (int i = 0; i < outline.Length; i++)
        {
            next = (i + 1) % outline.Length;
            mins[i].X = Math.Min(outline[i].X, outline[next].X);
            mins[i].Y = Math.Min(outline[i].Y, outline[next].Y);
            maxs[i].X = Math.Max(outline[i].X, outline[next].X);
            maxs[i].Y = Math.Max(outline[i].Y, outline[next].Y);
        }
        StopTimer("cleanUpOfExternalTrianglesOriginal");
        System.Collections.Generic.List<PointPair> list = new System.Collections.Generic.List<PointPair>();
        for (int j = 0; j < outline.Length; j++)
        {
            next = (j + 1) % outline.Length;
            bool flag = false;
            foreach (Triangle3 triangle in triangles)
            {
                bool overlaps = maxs[j].X >= triangle.BoundsMin.X && maxs[j].Y >= triangle.BoundsMin.Y && triangle.BoundsMax.X >= mins[j].X && triangle.BoundsMax.Y >= mins[j].Y;
                if (!overlaps)
                {
                    continue;
                }
                if (triangle.VertexA.IsSameAs(ref outline[j]))
                {
                    if (triangle.VertexB.IsSameAs(ref outline[next]))
                    {
                        triangle.MarkAB = true;
                        flag = true;
                    }
                }
                else if (triangle.VertexB.IsSameAs(ref outline[j]))
                {
                    if (triangle.VertexC.IsSameAs(ref outline[next]))
                    {
                        triangle.MarkBC = true;
                        flag = true;
                    }
                }
                else if (triangle.VertexC.IsSameAs(ref outline[j]) && triangle.VertexA.IsSameAs(ref outline[next]))
                {
                    triangle.MarkCA = true;
                    flag = true;
                }
                // flag is reset for each edge, so the break stops the triangle scan only for the
                // current edge.
                if (flag)
                {
                    break;
                }
            }
            // Reported edges keep outline direction, from point j to point j+1.
            if (!flag)
            {
                list.Add(new PointPair(outline[j], outline[next]));
            }
        }
        return list;
    }

    /// <summary>
    /// Marks the first triangle carrying the directed edge start→end and returns true; returns
    /// false when none does. min and max must be the edge's bounding box, used to skip triangles
    /// that cannot hold it.
    /// </summary>
    private static bool TryMarkEdge(System.Collections.Generic.List<Triangle3> triangles, ref LongPoint start, ref LongPoint end, ref LongPoint min, ref LongPoint max)
    {
        foreach (Triangle3 triangle in triangles)
        {
            // A triangle ending left of the edge's box is rejected with a single comparison before
            // the full box test.
            if (triangle.BoundsMax.X < min.X)
            {
                continue;
            }
            bool overlaps = max.X >= triangle.BoundsMin.X && triangle.BoundsMax.Y >= min.Y && max.Y >= triangle.BoundsMin.Y;
            if (!overlaps)
            {
                continue;
            }
            if (triangle.VertexA.IsSameAs(ref start))
            {
                if (!triangle.VertexB.IsSameAs(ref end))
                {
                    continue;
                }
                triangle.MarkAB = true;
                return true;
            }
            if (triangle.VertexB.IsSameAs(ref start))
            {
                if (!triangle.VertexC.IsSameAs(ref end))
                {
                    continue;
                }
                triangle.MarkBC = true;
                return true;
            }
            if (triangle.VertexC.IsSameAs(ref start) && triangle.VertexA.IsSameAs(ref end))
            {
                triangle.MarkCA = true;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Collects, in list order, every triangle whose bounding box meets the edge's box and which
    /// IntersectsSegment reports for the edge; the result is the region CollectPolygonSides walks.
    /// </summary>
    private static System.Collections.Generic.List<Triangle3> FindCrossingTriangles(System.Collections.Generic.List<Triangle3> triangles, PointPair edge, ref LongPoint min, ref LongPoint max)
    {
        System.Collections.Generic.List<Triangle3> result = new System.Collections.Generic.List<Triangle3>();
        foreach (Triangle3 triangle in triangles)
        {
            if (triangle.BoundsMax.X < min.X)
            {
                continue;
            }
            if (max.X >= triangle.BoundsMin.X && triangle.BoundsMax.Y >= min.Y && max.Y >= triangle.BoundsMin.Y && triangle.IntersectsSegment(edge))
            {
                result.Add(triangle);
            }
        }
        return result;
    }

    /// <summary>
    /// Quadratic check that no vertex of any triangle lies inside or on another triangle's
    /// circumcircle, skipping vertices the two triangles share.
    /// </summary>
    private static void CheckDelaunay(System.Collections.Generic.List<Triangle3> triangles)
    {
        foreach (Triangle3 triangle in triangles)
        {
            foreach (Triangle3 other in triangles)
            {
                if (triangle == other)
                {
                    continue;
                }
                if (!triangle.HasVertex(ref other.VertexA) && IsInCircumcircle(ref triangle.VertexA, ref triangle.VertexB, ref triangle.VertexC, ref other.VertexA))
                {
                    throw new System.Exception(StringPool.GetString(313717010));
                }
                if (!triangle.HasVertex(ref other.VertexB) && IsInCircumcircle(ref triangle.VertexA, ref triangle.VertexB, ref triangle.VertexC, ref other.VertexB))
                {
                    throw new System.Exception(StringPool.GetString(313717010));
                }
                if (!triangle.HasVertex(ref other.VertexC) && IsInCircumcircle(ref triangle.VertexA, ref triangle.VertexB, ref triangle.VertexC, ref other.VertexC))
                {
                    throw new System.Exception(StringPool.GetString(313717010));
                }
            }
        }
    }

    /// <summary>
    /// Removes the triangle from the list and clears the back-references its neighbors hold to it.
    /// Its own neighbor fields are left as they are, and callers read them after removal.
    /// </summary>
    private static void RemoveTriangle(System.Collections.Generic.List<Triangle3> triangles, Triangle3 triangle)
    {
        triangles.Remove(triangle);
        triangle.NeighborAB?.ReplaceNeighbor(triangle, null);
        triangle.NeighborBC?.ReplaceNeighbor(triangle, null);
        triangle.NeighborCA?.ReplaceNeighbor(triangle, null);
    }

    /// <summary>
    /// Scans every triangle whose box overlaps the new one and links both sides of each shared
    /// edge, then appends the triangle. Cost is linear in the list size per addition.
    /// </summary>
    private static void AddTriangle(System.Collections.Generic.List<Triangle3> triangles, Triangle3 triangle)
    {
        foreach (Triangle3 other in triangles)
        {
            if (triangle.BoundsMax.X < other.BoundsMin.X)
            {
                continue;
            }
            bool overlaps = other.BoundsMax.X >= triangle.BoundsMin.X && triangle.BoundsMax.Y >= other.BoundsMin.Y && other.BoundsMax.Y >= triangle.BoundsMin.Y;
            if (!overlaps)
            {
                continue;
            }
            // Each edge of the new triangle is tested on its own, so one other triangle sharing an
            // edge is linked through that edge only.
            if (other.HasEdge(ref triangle.VertexA, ref triangle.VertexB))
            {
                other.SetNeighbor(ref triangle.VertexA, ref triangle.VertexB, triangle);
                triangle.NeighborAB = other;
            }
            if (other.HasEdge(ref triangle.VertexB, ref triangle.VertexC))
            {
                other.SetNeighbor(ref triangle.VertexB, ref triangle.VertexC, triangle);
                triangle.NeighborBC = other;
            }
            if (other.HasEdge(ref triangle.VertexC, ref triangle.VertexA))
            {
                other.SetNeighbor(ref triangle.VertexC, ref triangle.VertexA, triangle);
                triangle.NeighborCA = other;
            }
        }
        triangles.Add(triangle);
    }

    /// <summary>
    /// The link names the triangle the pending point lies in. A positive Index says the point sits
    /// on that edge of the target, and both triangles beside the edge are split; otherwise the
    /// target is split in three.
    /// </summary>
    private static void InsertPoint(System.Collections.Generic.List<Triangle3> triangles, Link link)
    {
        Triangle3 target = link.Target;
        LongPoint point = link.Source;
        if (target == null)
        {
            throw new System.Exception(StringPool.GetString(313716993) + point.ToString());
        }
        // Edge indices start at 1, so zero stands for a point inside the triangle.
        if (link.Index > 0)
        {
            StartTimer("cleanUpOfExternalTrianglesDelete");
            SplitEdge(triangles, target, point, link.Index);
            StopTimer("cleanUpOfExternalTrianglesDelete");
            return;
        }
        StartTimer("cleanUpOfExternalTrianglesPropagate");
        SplitTriangle(triangles, target, point);
        StopTimer("cleanUpOfExternalTrianglesPropagate");
    }

    /// <summary>
    /// Replaces the triangle, and its neighbor across the split edge if there is one, with two
    /// triangles each, all meeting at the new point. Outer neighbors are re-pointed to the new
    /// triangles, pending links are handed on, and the four edges facing away from the point are
    /// legalized.
    /// </summary>
    private static void SplitEdge(System.Collections.Generic.List<Triangle3> triangles, Triangle3 triangle, LongPoint point, int edgeIndex)
    {
        LongPoint edgeStart = triangle.GetVertexFromOne(edgeIndex);
        LongPoint edgeEnd = triangle.GetVertex(edgeIndex);
        LongPoint opposite = triangle.GetRemainingVertex(ref edgeStart, ref edgeEnd);
        // first takes the edge's start half and second the end half, both keeping the vertex
        // opposite the edge; their AB edges lie on the split edge and face the neighbor's halves.
        Triangle3 first = new Triangle3(edgeStart, point, opposite);
        Triangle3 second = new Triangle3(point, edgeEnd, opposite);
        Triangle3 firstOuter = triangle.FindNeighborByVertex(ref opposite);
        Triangle3 secondOuter = triangle.FindNeighborByVertex(ref edgeEnd);
        first.NeighborAB = null;
        first.NeighborBC = second;
        first.NeighborCA = firstOuter;
        second.NeighborAB = null;
        second.NeighborBC = secondOuter;
        second.NeighborCA = first;
        firstOuter?.ReplaceNeighbor(triangle, first);
        secondOuter?.ReplaceNeighbor(triangle, second);

        // Without a neighbor the split edge is on the hull, and first and second keep no neighbor
        // on that side.
        Triangle3 neighbor = triangle.GetNeighbor(edgeIndex);
        Triangle3 third = null;
        Triangle3 fourth = null;
        if (neighbor != null)
        {
            LongPoint neighborOpposite = neighbor.GetRemainingVertex(ref edgeStart, ref edgeEnd);
            third = new Triangle3(edgeStart, neighborOpposite, point);
            fourth = new Triangle3(point, neighborOpposite, edgeEnd);
            Triangle3 thirdOuter = neighbor.FindNeighborByVertex(ref edgeStart);
            Triangle3 fourthOuter = neighbor.FindNeighborByVertex(ref neighborOpposite);
            third.NeighborAB = thirdOuter;
            third.NeighborBC = fourth;
            third.NeighborCA = first;
            fourth.NeighborAB = third;
            fourth.NeighborBC = fourthOuter;
            fourth.NeighborCA = second;
            thirdOuter?.ReplaceNeighbor(neighbor, third);
            fourthOuter?.ReplaceNeighbor(neighbor, fourth);
            first.NeighborAB = third;
            second.NeighborAB = fourth;
            triangles.Remove(neighbor);
            triangles.Add(third);
            triangles.Add(fourth);
        }
        triangles.Remove(triangle);
        triangles.Add(first);
        triangles.Add(second);

        // Links from both old triangles are redistributed, since a pending point may lie in
        // either.
        RedistributeLinks(triangle, first, second, third, fourth);
        if (neighbor != null)
        {
            RedistributeLinks(neighbor, first, second, third, fourth);
        }
        // Only the outer edges, those not touching the new point, can have become illegal, so each
        // new triangle is checked across the edge opposite the point.
        LegalizeEdge(triangles, first, first.FindNeighborAcross(ref point));
        LegalizeEdge(triangles, second, second.FindNeighborAcross(ref point));
        if (third != null && fourth != null)
        {
            LegalizeEdge(triangles, third, third.FindNeighborAcross(ref point));
            LegalizeEdge(triangles, fourth, fourth.FindNeighborAcross(ref point));
        }
    }

    /// <summary>
    /// Replaces the triangle with three triangles, each keeping one old edge and having the new
    /// point as vertex C. Each new triangle's AB edge is an old edge and takes over the old
    /// neighbor there; the other two edges link the new triangles to each other.
    /// </summary>
    private static void SplitTriangle(System.Collections.Generic.List<Triangle3> triangles, Triangle3 triangle, LongPoint point)
    {
        Triangle3 first = new Triangle3(triangle.VertexA, triangle.VertexB, point);
        Triangle3 second = new Triangle3(triangle.VertexB, triangle.VertexC, point);
        Triangle3 third = new Triangle3(triangle.VertexC, triangle.VertexA, point);
        first.NeighborAB = triangle.NeighborAB;
        first.NeighborBC = second;
        first.NeighborCA = third;
        second.NeighborAB = triangle.NeighborBC;
        second.NeighborBC = third;
        second.NeighborCA = first;
        third.NeighborAB = triangle.NeighborCA;
        third.NeighborBC = first;
        third.NeighborCA = second;
        triangle.NeighborAB?.ReplaceNeighbor(triangle, first);
        triangle.NeighborBC?.ReplaceNeighbor(triangle, second);
        triangle.NeighborCA?.ReplaceNeighbor(triangle, third);
        triangles.Remove(triangle);
        triangles.Add(first);
        triangles.Add(second);
        triangles.Add(third);
        // Pending points in the old triangle are sorted into the three new ones; no fourth exists
        // here.
        RedistributeLinks(triangle, first, second, third, null);
        // The old triangle still holds its neighbor fields, so they name the triangle across each
        // new triangle's outer edge.
        LegalizeEdge(triangles, first, triangle.NeighborAB);
        LegalizeEdge(triangles, second, triangle.NeighborBC);
        LegalizeEdge(triangles, third, triangle.NeighborCA);
    }

    /// <summary>
    /// Moves each pending link of the old triangle to the first new triangle that TriangleEdgeHit
    /// accepts, storing the edge index it reports. First match wins, so a point on an edge shared
    /// by two new triangles goes to the one tested first.
    /// </summary>
    private static void RedistributeLinks(Triangle3 oldTriangle, Triangle3 first, Triangle3 second, Triangle3 third, Triangle3 fourth)
    {
        foreach (Link link in oldTriangle.Segments)
        {
            int edgeIndex;
            if (PolygonMath.TriangleEdgeHit(ref link.Source, ref first.VertexA, ref first.VertexB, ref first.VertexC, out edgeIndex))
            {
                link.Target = first;
                link.Index = edgeIndex;
                first.Segments.Add(link);
            }
            else if (PolygonMath.TriangleEdgeHit(ref link.Source, ref second.VertexA, ref second.VertexB, ref second.VertexC, out edgeIndex))
            {
                link.Target = second;
                link.Index = edgeIndex;
                second.Segments.Add(link);
            }
            else if (third != null && PolygonMath.TriangleEdgeHit(ref link.Source, ref third.VertexA, ref third.VertexB, ref third.VertexC, out edgeIndex))
            {
                link.Target = third;
                link.Index = edgeIndex;
                third.Segments.Add(link);
            }
            else if (fourth != null && PolygonMath.TriangleEdgeHit(ref link.Source, ref fourth.VertexA, ref fourth.VertexB, ref fourth.VertexC, out edgeIndex))
            {
                link.Target = fourth;
                link.Index = edgeIndex;
                fourth.Segments.Add(link);
            }
        }
    }

    /// <summary>
    /// Flips the shared edge when the neighbor's far vertex lies inside or on the triangle's
    /// circumcircle, then checks the two edges that came from the neighbor. A null neighbor means a
    /// hull edge, which cannot be flipped.
    /// </summary>
    private static void LegalizeEdge(System.Collections.Generic.List<Triangle3> triangles, Triangle3 triangle, Triangle3 neighbor)
    {
        if (neighbor == null)
        {
            return;
        }
        // farPoint is the neighbor's vertex not on the shared edge.
        LongPoint farPoint = neighbor.GetOppositeVertex(triangle);
        if (!IsInCircumcircle(ref triangle.VertexA, ref triangle.VertexB, ref triangle.VertexC, ref farPoint))
        {
            return;
        }
        // nearPoint is the triangle's vertex off the shared edge; afterNear and beforeNear are the
        // shared edge's ends in the triangle's winding order.
        LongPoint nearPoint = triangle.GetOppositeVertex(neighbor);
        LongPoint afterNear = triangle.GetVertexAfter(ref nearPoint);
        LongPoint beforeNear = triangle.GetVertexAfter(ref afterNear);
        Triangle3 triangleOuterFirst = triangle.FindNeighborByVertex(ref nearPoint);
        Triangle3 triangleOuterSecond = triangle.FindNeighborByVertex(ref beforeNear);
        Triangle3 neighborOuterFirst = neighbor.FindNeighborByVertex(ref afterNear);
        Triangle3 neighborOuterSecond = neighbor.FindNeighborByVertex(ref farPoint);
        // The flip replaces the shared edge afterNear–beforeNear with nearPoint–farPoint; both new
        // triangles keep the original winding and have nearPoint as vertex A.
        Triangle3 first = new Triangle3(nearPoint, afterNear, farPoint);
        Triangle3 second = new Triangle3(nearPoint, farPoint, beforeNear);
        first.NeighborAB = triangleOuterFirst;
        first.NeighborBC = neighborOuterFirst;
        first.NeighborCA = second;
        second.NeighborAB = first;
        second.NeighborBC = neighborOuterSecond;
        second.NeighborCA = triangleOuterSecond;
        triangleOuterFirst?.ReplaceNeighbor(triangle, first);
        triangleOuterSecond?.ReplaceNeighbor(triangle, second);
        neighborOuterFirst?.ReplaceNeighbor(neighbor, first);
        neighborOuterSecond?.ReplaceNeighbor(neighbor, second);
        triangles.Remove(triangle);
        triangles.Remove(neighbor);
        triangles.Add(first);
        triangles.Add(second);
        RedistributeLinks(triangle, first, second, null, null);
        RedistributeLinks(neighbor, first, second, null, null);
        // The edges that came from the neighbor now face nearPoint and may break the Delaunay
        // rule; the triangle's own outer edges were already legal, so they are not checked again.
        LegalizeEdge(triangles, second, neighborOuterSecond);
        LegalizeEdge(triangles, first, neighborOuterFirst);
    }

    /// <summary>
    /// Builds an equilateral triangle whose incircle is centered on the bounding-box center, with
    /// radius 1.1 times half the box diagonal, so every point lies strictly inside. Box
    /// (0,0)-(60,80): diagonal 100, radius 55, half base 55·√3 ≈ 95, apex offset 2·55 = 110, giving
    /// (-65,-15), (125,-15) and (30,150).
    /// </summary>
    private static Triangle3 CreateSuperTriangle(System.Collections.Generic.List<LongPoint> points)
    {
        LongPoint min;
        LongPoint max;
        PolygonMath.GetBounds(points.ToArray(), out min, out max);
        LongPoint size = new LongPoint(max.X - min.X, max.Y - min.Y);
        LongPoint center = new LongPoint((max.X + min.X) / 2L, (max.Y + min.Y) / 2L);
        // Dividing by tan 30° gives the half base, and the hypotenuse of the half base and radius
        // equals twice the radius, the distance from center to apex.
        double radius = 1.1 * 0.5 * Math.Sqrt(size.SquaredLength());
        double halfBase = radius / 0.57735026919;
        double topOffset = Math.Sqrt(halfBase * halfBase + radius * radius);
        LongPoint left = new LongPoint(center.X - (long)halfBase, center.Y - (long)radius);
        LongPoint right = new LongPoint(center.X + (long)halfBase, center.Y - (long)radius);
        LongPoint top = new LongPoint(center.X, center.Y + (long)topOffset);
        return new Triangle3(left, right, top);
    }

    /// <summary>
    /// True when point lies inside or on the circumcircle of a, b, c. Cheap orientation tests
    /// settle the common cases; only the remaining cases use the 4×4 lifted determinant.
    /// </summary>
    private static bool IsInCircumcircle(ref LongPoint a, ref LongPoint b, ref LongPoint c, ref LongPoint point)
    {
        Orientation first = PolygonMath.GetTurnDirection(ref a, ref b, ref point);
        Orientation second = PolygonMath.GetTurnDirection(ref b, ref c, ref point);
        Orientation third = PolygonMath.GetTurnDirection(ref c, ref a, ref point);
        // A point on the outer side of two edges lies in the wedge behind their shared vertex,
        // which is outside the circumcircle.
        if (first == Orientation.Clockwise && second == Orientation.Clockwise)
        {
            return false;
        }
        if (second == Orientation.Clockwise && third == Orientation.Clockwise)
        {
            return false;
        }
        if (third == Orientation.Clockwise && first == Orientation.Clockwise)
        {
            return false;
        }
        // A point on or inside all three edges lies in the triangle, which is inside its
        // circumcircle.
        bool firstInside = first == Orientation.CounterClockwise || first == Orientation.Collinear;
        bool secondInside = second == Orientation.CounterClockwise || second == Orientation.Collinear;
        bool thirdInside = third == Orientation.CounterClockwise || third == Orientation.Collinear;
        if (firstInside && secondInside && thirdInside)
        {
            return true;
        }
        // Rows hold x, y, x²+y² and 1 for each point; the sign of the determinant gives the
        // in-circle side for the winding the triangles keep, and zero (cocircular) counts as
        // inside.
        Matrix43 matrix = new Matrix43(a.X, a.Y, a.SquaredLength(), 1L, b.X, b.Y, b.SquaredLength(), 1L, c.X, c.Y, c.SquaredLength(), 1L, point.X, point.Y, point.SquaredLength(), 1L);
        return matrix.Determinant() >= 0d;
    }
}
