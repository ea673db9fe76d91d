/*
 * Simplifies triangle meshes by repeatedly collapsing interior edges in order of lowest quadric
 * error until a percentage of vertices or triangles has been removed. ExecuteCore runs
 * OptimizeMesh on the first child mesh of each model and collects the results. OptimizeMesh clones
 * the mesh, builds per-vertex quadrics, then fills a min-heap, keyed by corner index, with each
 * edge's collapse cost. Each dequeued corner goes through CollapseEdge, which checks the collapse,
 * rewires vertex, triangle and neighbor links, and re-costs the edges around the kept vertex. The
 * removal flags and counters are instance fields reset on each OptimizeMesh call, so calls must
 * not overlap on one instance; removed elements are compacted only after the loop ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.objects;

internal sealed class MeshOptimizer : StyledControl, IReportSession, IDisposable
{
    private List<StlModel> models;

    /// <summary>
    /// Clamped in the constructor, so the requested share always lies between 1% and 99%.
    /// </summary>
    private int reductionPercent;

    private CompositeNode results;

    private bool useTriangleCount;

    /// <summary>
    /// Number of vertices or triangles to remove, not to keep; e.g. 1000 triangles at 40% gives
    /// 400.
    /// </summary>
    private int targetCount;

    /// <summary>
    /// When false, collapse positions are edge midpoints; when true, ComputeCollapsePosition solves
    /// for the quadric optimum and falls back to the cheapest of three candidates.
    /// </summary>
    public bool UseExactMidpoint;

    private bool[] removedVertices;

    private bool[] removedTriangles;

    /// <summary>
    /// Indexed by corner index (3 * triangle + slot); set for corners whose triangle has been
    /// removed, so their stale heap entries are skipped when dequeued.
    /// </summary>
    private bool[] invalidCorners;

    private bool[] boundaryVertices;

    /// <summary>
    /// After a collapse the kept vertex holds the combined quadric, so error accumulates across
    /// successive collapses.
    /// </summary>
    private Quadric[] vertexQuadrics;

    /// <summary>
    /// Indexed by corner index; holds the combined quadric and target position last computed for
    /// that edge, which CollapseEdge reads back instead of recomputing.
    /// </summary>
    private PickResult[] edgeCollapses;

    /// <summary>
    /// Heap of corner indices ordered by collapse cost, smallest first.
    /// </summary>
    private IndexedMinHeap edgeHeap;

    private int removedVertexCount;

    private int removedTriangleCount;

    private int iterationCount;

    /// <summary>
    /// Starts at the largest double; squaring it in CollapseEdge gives infinity, so at this value
    /// no edge is rejected as too long.
    /// </summary>
    private double maxEdgeLength = 1.7976931348623157E+308;

    public MeshOptimizer(ProgressCallback progressCallback, CompletionCallback completionCallback, List<StlModel> models, int percent, bool useTriangleCount)
        : base(completionCallback, progressCallback)
    {
        this.models = models;
        // e.g. 0 becomes 1 and 150 becomes 99.
        reductionPercent = MathUtil.Clamp(percent, 1, 99);
        results = new CompositeNode();
        this.useTriangleCount = useTriangleCount;
    }

    protected override void ExecuteCore()
    {
        foreach (StlModel model in models)
        {
            // Only the first child mesh of each model is optimized; IsStopped is passed as a
            // delegate and checked once before any work begins.
            FoldableMesh mesh = OptimizeMesh(model.GetChildren().FirstOrDefault(), reductionPercent, useTriangleCount, IsStopped);
            // A stopped model adds no result binding, but the loop still walks the remaining
            // models.
            if (stopped)
            {
                continue;
            }
            ItemBinding2 value = new ItemBinding2(model, new List<FoldableMesh> { mesh });
            results.Add(value);
        }
        // running is cleared before Style receives the stopped flag and the collected results.
        running = false;
        Style(stopped, results, null);
    }

    public FoldableMesh OptimizeMesh(FoldableMesh a, float percent, bool countTriangles, Func<bool> isCancelled)
    {
        // Work on a clone so the source mesh is left untouched; if cloning yields null the
        // original is returned as is.
        FoldableMesh mesh = a.Clone();
        if (mesh == null)
        {
            return a;
        }
        if (isCancelled())
        {
            return mesh;
        }
        // ConnectNeighbors runs before BuildEdgeHeap, which reads Triangle.Neighbors to tell
        // interior edges from boundary edges.
        mesh.ConnectNeighbors();
        // percent is truncated to an int before scaling; e.g. 1000 vertices at 30 gives 1000 * 30
        // / 100 = 300 vertices to remove.
        targetCount = ((!countTriangles) ? (mesh.GetVertices().Length * (int)percent / 100) : (mesh.GetTriangles().Length * (int)percent / 100));
        removedVertexCount = 0;
        removedTriangleCount = 0;
        // All bookkeeping is sized from the counts before any collapse, and the heap has one slot
        // per corner.
        removedVertices = new bool[mesh.GetVertices().Length];
        removedTriangles = new bool[mesh.GetTriangles().Length];
        invalidCorners = new bool[mesh.GetTriangles().Length * 3];
        edgeHeap = new IndexedMinHeap(mesh.GetTriangles().Length * 3);
        // These adjacency lists are fetched once and then mutated in place by CollapseEdge
        // throughout the loop.
        List<int>[] vertexNeighbors = mesh.GetVertexNeighbors();
        List<int>[] vertexTriangles = mesh.GetVertexTriangles();
        // Quadrics must exist before the heap is built, since each edge cost comes from the sum of
        // its endpoint quadrics.
        ComputeVertexQuadrics(mesh);
        BuildEdgeHeap(mesh);
        // Stops when the heap is empty or the removal target is reached; each pass dequeues one
        // entry and nothing is enqueued again, so the heap only shrinks.
        while (edgeHeap.GetCount() > 0)
        {
            if (mesh == null)
            {
                return a;
            }
            if ((useTriangleCount && removedTriangleCount >= targetCount) || (!useTriangleCount && removedVertexCount >= targetCount))
            {
                break;
            }
            iterationCount++;
            int cornerIndex = edgeHeap.Dequeue();
            // Corners of removed triangles are skipped; the result of CollapseEdge is not
            // inspected, so a rejected edge is not retried from this corner, though its twin
            // corner may still come up later.
            if (!invalidCorners[cornerIndex])
            {
                CollapseEdge(mesh, cornerIndex, vertexNeighbors, vertexTriangles);
                if (countTriangles)
                {
                    Logger.Write(removedTriangleCount, targetCount, ResourceStrings.ResourceString313701558());
                }
                else if (!countTriangles)
                {
                    Logger.Write(removedVertexCount, targetCount, ResourceStrings.ResourceString313701558());
                }
            }
        }
        Logger.Write(targetCount, targetCount, ResourceStrings.ResourceString313732886());
        // Compaction uses the flags and counts gathered during the loop, with vertices removed
        // before triangles.
        mesh.RemoveVertices(removedVertices, removedVertexCount);
        mesh.RemoveTriangles(removedTriangles, removedTriangleCount);
        Logger.Write(targetCount, targetCount, ResourceStrings.LocalizedString185());
        // Normals are recomputed because collapses moved vertices and rewrote the triangles'
        // vertex indices.
        mesh.RecomputeNormals();
        if (mesh is ConnectedMesh connectedMesh)
        {
            connectedMesh.BuildCreaseEdges(60, 35, true);
        }
        // Adjacency is rebuilt last because compaction shifted vertex and triangle indices.
        mesh.BuildAdjacency();
        return mesh;
    }

    /// <summary>
    /// Builds each vertex quadric as the area-weighted sum of the plane quadrics of its triangles,
    /// so larger faces weigh more in the cost of moving that vertex.
    /// </summary>
    private void ComputeVertexQuadrics(FoldableMesh a)
    {
        int triangleCount = a.GetTriangles().Length;
        List<int>[] vertexTriangles = a.GetVertexTriangles();
        Quadric[] triangleQuadrics = new Quadric[triangleCount];
        float[] triangleAreas = new float[triangleCount];
        for (int i = 0; i < a.GetTriangles().Length; i++)
        {
            Triangle triangle = a.GetTriangles()[i];
            Vector32 normal = a.GetTriangles()[i].Normal;
            Vector32 v0 = a.GetVertices()[triangle.Vertices[0]];
            Vector32 v1 = a.GetVertices()[triangle.Vertices[1]];
            Vector32 v2 = a.GetVertices()[triangle.Vertices[2]];
            // Half the length of the cross product of two edges is the area; e.g. (0,0,0),
            // (1,0,0), (0,1,0) gives cross (0,0,1) and area 0.5.
            triangleAreas[i] = 0.5f * Vector32.Cross(v1 - v0, v2 - v1).Length();
            // Each plane passes through the triangle centroid and uses the triangle's stored
            // normal.
            Point3D center = 0.333333 * CoreExtensions.ToDouble(v0 + v1 + v2);
            Point3D normalDouble = CoreExtensions.ToDouble(normal);
            triangleQuadrics[i] = new Quadric(ref normalDouble, ref center);
        }
        vertexQuadrics = new Quadric[a.GetVertices().Length];
        for (int j = 0; j < a.GetVertices().Length; j++)
        {
            // A vertex with no triangles keeps the zero quadric.
            vertexQuadrics[j] = Quadric.Zero;
            List<int> list = vertexTriangles[j];
            foreach (int item in list)
            {
                vertexQuadrics[j].AddScaled(triangleAreas[item], ref triangleQuadrics[item]);
            }
        }
    }

    /// <summary>
    /// Costs every interior edge from each of its two triangles, so each shared edge gets two heap
    /// entries with equal cost; an edge with no neighbor marks both its endpoints as boundary and
    /// is not enqueued.
    /// </summary>
    private void BuildEdgeHeap(FoldableMesh a)
    {
        int cornerCount = a.GetTriangles().Length * 3;
        edgeCollapses = new PickResult[cornerCount];
        boundaryVertices = new bool[a.GetVertices().Length];
        float[] costs = new float[cornerCount];
        for (int i = 0; i < a.GetTriangles().Length; i++)
        {
            Triangle triangle = a.GetTriangles()[i];
            for (int j = 0; j < 3; j++)
            {
                // Slot j is the edge from Vertices[j] to the next vertex, wrapping 2 to 0, and
                // Neighbors[j] is the triangle across that edge.
                int startCorner = j;
                int endCorner = j + 1;
                if (endCorner == 3)
                {
                    endCorner = 0;
                }
                int startVertex = triangle.Vertices[startCorner];
                int endVertex = triangle.Vertices[endCorner];
                int neighbor = triangle.Neighbors[j];
                if (neighbor < 0)
                {
                    boundaryVertices[startVertex] = true;
                    boundaryVertices[endVertex] = true;
                    continue;
                }
                int cornerIndex = GetCornerIndex(i, j);
                // The edge quadric combines both endpoint quadrics, and its value at the chosen
                // position is the collapse cost.
                Quadric quadric = new Quadric(ref vertexQuadrics[startVertex], ref vertexQuadrics[endVertex]);
                Point3D position = ComputeCollapsePosition(a, ref quadric, startVertex, endVertex);
                costs[cornerIndex] = (float)quadric.Evaluate(ref position);
                edgeCollapses[cornerIndex] = new PickResult(cornerIndex, ref quadric, ref position);
                edgeHeap.Enqueue(cornerIndex, costs[cornerIndex]);
            }
        }
    }

    private Point3D ComputeCollapsePosition(FoldableMesh a, ref Quadric quadric, int first, int second)
    {
        if (!UseExactMidpoint)
        {
            return CoreExtensions.ToDouble(0.5f * (a.GetVertices()[first] + a.GetVertices()[second]));
        }
        Point3D optimum = Point3D.Zero;
        // Solve for the position that minimizes the quadric, with double machine epsilon as the
        // tolerance.
        if (quadric.TryFindOptimum(ref optimum, 2.220446049250313E-16))
        {
            return optimum;
        }
        Point3D firstPosition = CoreExtensions.ToDouble(a.GetVertices()[first]);
        Point3D secondPosition = CoreExtensions.ToDouble(a.GetVertices()[second]);
        Point3D midpoint = 0.5 * (firstPosition + secondPosition);
        double firstCost = quadric.Evaluate(ref firstPosition);
        double secondCost = quadric.Evaluate(ref secondPosition);
        double midpointCost = quadric.Evaluate(ref midpoint);
        // Fallback picks the cheapest of both endpoints and the midpoint; on ties the first
        // endpoint wins, then the second, because the checks run in that order.
        double minCost = MathUtil.Min3(firstCost, secondCost, midpointCost);
        if (minCost == firstCost)
        {
            return firstPosition;
        }
        if (minCost == secondCost)
        {
            return secondPosition;
        }
        return midpoint;
    }

    /// <summary>
    /// Contracts the edge at cornerIndex by moving keepVertex to the stored position and deleting
    /// removeVertex along with the two triangles sharing the edge. Every check returns before any
    /// mutation, so a rejected collapse leaves the mesh and adjacency lists unchanged.
    /// </summary>
    private ContractResult CollapseEdge(FoldableMesh a, int cornerIndex, List<int>[] vertexNeighbors, List<int>[] vertexTriangles)
    {
        // Decode the corner; e.g. 17 gives triangle 5, slot 2.
        int corner = cornerIndex % 3;
        int firstIndex = cornerIndex / 3;
        int secondIndex = a.GetTriangles()[firstIndex].Neighbors[corner];
        if (secondIndex < 0)
        {
            return ContractResult.Ignored;
        }
        int secondSlot = a.GetTriangles()[secondIndex].GetNeighborSlot(firstIndex);
        int twinCorner = GetCornerIndex(secondIndex, secondSlot);
        int checkCorner = GetCornerIndex(firstIndex, corner);
        int checkTwinCorner = GetCornerIndex(secondIndex, secondSlot);
        Triangle first = a.GetTriangles()[firstIndex];
        Triangle second = a.GetTriangles()[secondIndex];
        int keepVertex = first.Vertices[corner];
        // removeVertex is the next vertex around the first triangle, with slot 2 wrapping back to
        // 0.
        int removeVertex = first.Vertices[(corner == 2) ? 0 : (corner + 1)];
        int firstOpposite = first.GetOppositeVertex(keepVertex, removeVertex);
        int secondOpposite = second.GetOppositeVertex(keepVertex, removeVertex);
        Point3D keepPosition = CoreExtensions.ToDouble(a.GetVertices()[keepVertex]);
        Point3D removePosition = CoreExtensions.ToDouble(a.GetVertices()[removeVertex]);
        // Any element already removed means the heap entry is stale.
        if (removedTriangles[firstIndex] || removedTriangles[secondIndex])
        {
            return ContractResult.Ignored;
        }
        if (removedVertices[keepVertex])
        {
            return ContractResult.Ignored;
        }
        if (removedVertices[removeVertex])
        {
            return ContractResult.Ignored;
        }
        if (removedVertices[firstOpposite])
        {
            return ContractResult.Ignored;
        }
        if (removedVertices[secondOpposite])
        {
            return ContractResult.Ignored;
        }
        if (checkCorner != cornerIndex)
        {
            return ContractResult.InvalidCorner;
        }
        if (checkTwinCorner != twinCorner)
        {
            return ContractResult.InvalidCorner;
        }
        if (firstIndex == secondIndex)
        {
            return ContractResult.Degenerate;
        }
        if (keepVertex == removeVertex)
        {
            return ContractResult.Degenerate;
        }
        if (firstOpposite == secondOpposite)
        {
            return ContractResult.Degenerate;
        }
        if (first.Neighbors[corner] != secondIndex)
        {
            return ContractResult.Degenerate;
        }
        if (second.Neighbors[secondSlot] != firstIndex)
        {
            return ContractResult.Degenerate;
        }
        // Edges touching a boundary vertex are never collapsed, which keeps open mesh borders in
        // place.
        if (boundaryVertices[keepVertex] || boundaryVertices[removeVertex])
        {
            return ContractResult.BoundaryEdge;
        }
        Point3D edge = keepPosition - removePosition;
        if (edge.LengthSquared() > maxEdgeLength * maxEdgeLength)
        {
            return ContractResult.EdgeTooLong;
        }
        Quadric collapseQuadric = edgeCollapses[cornerIndex].edge;
        Vector32 newPosition = CoreExtensions.ToFloat(edgeCollapses[cornerIndex].point);
        // Moving either endpoint to the new position must not turn over any surviving triangle
        // around it.
        if (WouldFlipTriangles(a, ref newPosition, removeVertex, vertexTriangles[removeVertex], firstIndex, secondIndex))
        {
            return ContractResult.FlipsTriangle;
        }
        if (WouldFlipTriangles(a, ref newPosition, keepVertex, vertexTriangles[keepVertex], firstIndex, secondIndex))
        {
            return ContractResult.FlipsTriangle;
        }
        // Link condition: the endpoints may share only the two opposite vertices, since any other
        // shared neighbor would pinch the surface once they merge.
        if (HasLinkConflict(vertexNeighbors[keepVertex], vertexNeighbors[removeVertex], keepVertex, removeVertex, firstOpposite, secondOpposite))
        {
            return ContractResult.NonManifold;
        }
        // Mutation starts here, after every check has passed.
        a.GetVertices()[keepVertex] = newPosition;
        List<int> keepNeighbors = vertexNeighbors[keepVertex];
        List<int> removeNeighbors = vertexNeighbors[removeVertex];
        // Redirect every neighbor of removeVertex to keepVertex without duplicates, then drop
        // removeVertex from all lists.
        foreach (int item in removeNeighbors)
        {
            if (item != keepVertex)
            {
                CoreExtensions.AddIfMissing(keepNeighbors, item);
                vertexNeighbors[item].Remove(removeVertex);
                CoreExtensions.AddIfMissing(vertexNeighbors[item], keepVertex);
            }
        }
        keepNeighbors.Remove(removeVertex);
        removeNeighbors.Clear();
        List<int> removeTriangles = vertexTriangles[removeVertex];
        List<int> keepTriangles = vertexTriangles[keepVertex];
        // keepVertex inherits the triangles of removeVertex minus the two being deleted, and each
        // opposite vertex loses its deleted triangle.
        foreach (int item2 in removeTriangles)
        {
            CoreExtensions.AddIfMissing(keepTriangles, item2);
        }
        keepTriangles.Remove(firstIndex);
        keepTriangles.Remove(secondIndex);
        removeTriangles.Clear();
        vertexTriangles[firstOpposite].Remove(firstIndex);
        vertexTriangles[secondOpposite].Remove(secondIndex);
        // Rewrite the inherited triangles so they reference keepVertex in place of removeVertex.
        foreach (int item3 in keepTriangles)
        {
            for (int i = 0; i < 3; i++)
            {
                if (a.GetTriangles()[item3].Vertices[i] == removeVertex)
                {
                    a.GetTriangles()[item3].Vertices[i] = keepVertex;
                }
            }
        }
        // Stitch across the deleted first triangle: its two other neighbors now point at each
        // other instead of at it, and a negative index means there is no neighbor on that side.
        IntRange firstNeighbors = first.GetNeighborsExcept(secondIndex);
        Triangle? firstStart = firstNeighbors.Start >= 0 ? a.GetTriangles()[firstNeighbors.Start] : null;
        Triangle? firstEnd = firstNeighbors.End >= 0 ? a.GetTriangles()[firstNeighbors.End] : null;
        for (int j = 0; j < 3; j++)
        {
            if (firstStart.HasValue)
            {
                Triangle valueOrDefault = firstStart.GetValueOrDefault();
                if (valueOrDefault.Neighbors[j] == firstIndex)
                {
                    a.GetTriangles()[firstNeighbors.Start].Neighbors[j] = firstNeighbors.End;
                }
            }
            if (firstEnd.HasValue)
            {
                Triangle valueOrDefault2 = firstEnd.GetValueOrDefault();
                if (valueOrDefault2.Neighbors[j] == firstIndex)
                {
                    a.GetTriangles()[firstNeighbors.End].Neighbors[j] = firstNeighbors.Start;
                }
            }
        }
        // Same stitching across the deleted second triangle.
        IntRange secondNeighbors = second.GetNeighborsExcept(firstIndex);
        Triangle? secondStart = secondNeighbors.Start >= 0 ? a.GetTriangles()[secondNeighbors.Start] : null;
        Triangle? secondEnd = secondNeighbors.End >= 0 ? a.GetTriangles()[secondNeighbors.End] : null;
        for (int k = 0; k < 3; k++)
        {
            if (secondStart.HasValue)
            {
                Triangle valueOrDefault3 = secondStart.GetValueOrDefault();
                if (valueOrDefault3.Neighbors[k] == secondIndex)
                {
                    a.GetTriangles()[secondNeighbors.Start].Neighbors[k] = secondNeighbors.End;
                }
            }
            if (secondEnd.HasValue)
            {
                Triangle valueOrDefault4 = secondEnd.GetValueOrDefault();
                if (valueOrDefault4.Neighbors[k] == secondIndex)
                {
                    a.GetTriangles()[secondNeighbors.End].Neighbors[k] = secondNeighbors.Start;
                }
            }
        }
        // The flags guard the counters, so no element is counted twice.
        if (!removedVertices[removeVertex])
        {
            removedVertices[removeVertex] = true;
            removedVertexCount++;
        }
        if (!removedTriangles[firstIndex])
        {
            removedTriangles[firstIndex] = true;
            removedTriangleCount++;
        }
        if (!removedTriangles[secondIndex])
        {
            removedTriangles[secondIndex] = true;
            removedTriangleCount++;
        }
        // Invalidate both corners of the edge and every corner of the two removed triangles, so
        // their remaining heap entries are skipped.
        invalidCorners[cornerIndex] = true;
        invalidCorners[twinCorner] = true;
        for (int l = 0; l < 3; l++)
        {
            int firstCorner = GetCornerIndex(firstIndex, l);
            invalidCorners[firstCorner] = true;
            int secondCorner = GetCornerIndex(secondIndex, l);
            invalidCorners[secondCorner] = true;
        }
        // keepVertex keeps the combined quadric, so later costs include the error of this
        // collapse.
        vertexQuadrics[keepVertex] = collapseQuadric;
        List<int> updatedNeighbors = vertexNeighbors[keepVertex];
        // Re-cost each edge around keepVertex and store the result at both corners of that edge,
        // found as the kept triangles containing it.
        foreach (int item4 in updatedNeighbors)
        {
            Quadric edgeQuadric = new Quadric(ref vertexQuadrics[keepVertex], ref vertexQuadrics[item4]);
            Point3D position = ComputeCollapsePosition(a, ref edgeQuadric, keepVertex, item4);
            double cost = edgeQuadric.Evaluate(ref position);
            Triangle firstShared = Triangle.Unset;
            int firstSharedIndex = 0;
            Triangle secondShared = Triangle.Unset;
            int secondSharedIndex = 0;
            foreach (int item5 in keepTriangles)
            {
                if (a.GetTriangles()[item5].ContainsEdge(keepVertex, item4))
                {
                    if (firstShared.Equals(Triangle.Unset))
                    {
                        firstShared = a.GetTriangles()[item5];
                        firstSharedIndex = item5;
                    }
                    else
                    {
                        secondShared = a.GetTriangles()[item5];
                        secondSharedIndex = item5;
                    }
                }
            }
            int firstEdgeCorner = GetCornerIndex(firstSharedIndex, firstShared.GetEdgeIndex(keepVertex, item4));
            int secondEdgeCorner = GetCornerIndex(secondSharedIndex, secondShared.GetEdgeIndex(keepVertex, item4));
            edgeCollapses[firstEdgeCorner] = new PickResult(firstEdgeCorner, ref edgeQuadric, ref position);
            edgeCollapses[secondEdgeCorner] = new PickResult(secondEdgeCorner, ref edgeQuadric, ref position);
            // Only entries still in the heap are re-prioritized; corners already dequeued are not
            // added back.
            if (edgeHeap.Contains(firstEdgeCorner))
            {
                edgeHeap.UpdatePriority(firstEdgeCorner, (float)cost);
            }
            if (edgeHeap.Contains(secondEdgeCorner))
            {
                edgeHeap.UpdatePriority(secondEdgeCorner, (float)cost);
            }
        }
        return ContractResult.Collapsed;
    }

    /// <summary>
    /// Returns true when the endpoints share a neighbor other than the two opposite vertices; e.g.
    /// neighbor sets {r,a,b,c} and {k,a,b,c} with opposites a and b conflict on c.
    /// </summary>
    private bool HasLinkConflict(List<int> keepNeighbors, List<int> removeNeighbors, int keepVertex, int removeVertex, int firstOpposite, int secondOpposite)
    {
        foreach (int item in keepNeighbors)
        {
            int vertex = item;
            if (vertex == removeVertex)
            {
                continue;
            }

            if (vertex != firstOpposite && vertex != secondOpposite && removeNeighbors.Contains(vertex))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// For each triangle around vertex except the two being deleted, compares its unit normal
    /// before and after moving vertex to newPosition; a negative dot product means it would turn
    /// over. A listed triangle that does not contain vertex also returns true.
    /// </summary>
    private bool WouldFlipTriangles(FoldableMesh a, ref Vector32 newPosition, int vertex, List<int> triangles, int firstIndex, int secondIndex)
    {
        foreach (int item in triangles)
        {
            int triangleIndex = item;
            if (triangleIndex == firstIndex)
            {
                continue;
            }
            if (triangleIndex != secondIndex)
            {
                Triangle triangle = a.GetTriangles()[triangleIndex];
                Vector32 v0 = a.GetVertices()[triangle.Vertices[0]];
                Vector32 v1 = a.GetVertices()[triangle.Vertices[1]];
                Vector32 v2 = a.GetVertices()[triangle.Vertices[2]];
                Vector32 cross = Vector32.Cross(v1 - v0, v2 - v0);
                Vector32 oldNormal = cross.Normalized();
                Vector32 newNormal = Vector32.Zero;
                if (triangle.Vertices[0] == vertex)
                {
                    cross = Vector32.Cross(v1 - newPosition, v2 - newPosition);
                    newNormal = cross.Normalized();
                }
                else if (triangle.Vertices[1] == vertex)
                {
                    cross = Vector32.Cross(newPosition - v0, v2 - v0);
                    newNormal = cross.Normalized();
                }
                else
                {
                    if (triangle.Vertices[2] != vertex)
                    {
                        return true;
                    }
                    cross = Vector32.Cross(v1 - v0, newPosition - v0);
                    newNormal = cross.Normalized();
                }
                if (Vector32.Dot(ref newNormal, ref oldNormal) < 0f)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Packs triangle and slot into one index; e.g. triangle 4, slot 1 gives 13, and
    /// SplitCornerIndex reverses it.
    /// </summary>
    public int GetCornerIndex(int triangleIndex, int corner)
    {
        return 3 * triangleIndex + corner;
    }

    public void SplitCornerIndex(int cornerIndex, out int triangleIndex, out int corner)
    {
        triangleIndex = cornerIndex / 3;
        corner = cornerIndex % 3;
    }

    /// <summary>
    /// Exposes the stopped flag as a delegate for OptimizeMesh.
    /// </summary>
    private bool IsStopped()
    {
        return stopped;
    }
}
