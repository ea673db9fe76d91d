/*
 * Refines a triangle mesh by bisecting the chosen edge of each marked triangle that has an edge
 * over a length limit. The work uses oversized parallel arrays indexed by triangle: the triangles,
 * their three squared edge lengths, the edge to split next, and an interest flag. BuildMesh seeds
 * a queue with the triangles that need splitting. Each SplitTriangle call bisects the chosen edge
 * through SplitEdge and also splits the triangle across that edge at the same midpoint, so no
 * vertex sits in the middle of a neighbour's edge. Split triangles are only marked by setting
 * their neighbours to -2, and a final pass compacts the arrays and renumbers the neighbour links.
 */
using System;
using System.Collections.Generic;
using SkiaSharp;

internal static class MeshTriangulation
{
    /// <summary>
    /// Refines a triangle mesh by splitting edges that are longer than a given length
    /// </summary>
    /// <param name="shouldStop">Function that is called before every split to check whether the refinement should stop. Return true if it should abort.</param>
    /// <param name="vertices">The vertices of the mesh</param>
    /// <param name="triangles">The triangles to refine</param>
    /// <param name="maxEdgeLength">Edges longer than this will be split</param>
    /// <param name="targetTriangleCount">How many triangles the refinement may reach.</param>
    /// <param name="trianglesOfInterest">A list with the triangles that should be refined. If null all triangles are refined.</param>
    /// <param name="trianglesOfInterestOut">Out list for where the refined triangles ended up in the new list of triangles. If null no mapping is returned.</param>
    /// <returns>The new vertices and triangles</returns>
    public static Tuple<Vector32[], Triangle[]> BuildMesh(Func<bool> shouldStop, Vector32[] vertices, Triangle[] triangles,
        float maxEdgeLength, int targetTriangleCount, List<int> trianglesOfInterest, List<int> trianglesOfInterestOut)
    {
        int triCount = triangles.Length;
        // Capacity is the larger of six times the input and five million. For example, 100,000
        // input triangles give 5,000,000 slots and 2,000,000 give 12,000,000. GrowTriangleArrays
        // extends it later if needed.
        int maxTriangleCount = Math.Max(triCount * 6, 5000000);

        // When the input already exceeds the target, the target is reset to 10,000 more than the
        // input. That allows at most 5,000 splits, since each split charges 2 below.
        if (triCount > targetTriangleCount)
        {
            targetTriangleCount = triCount + 10000;
        }

        // Split budget: 1,000 input triangles with a target of 2,000 leave 1,000, so about 500
        // splits run before the loop stops.
        int numOpsLeft = targetTriangleCount - triCount;

        var outTriangles = new Triangle[maxTriangleCount];
        // outTriangleFlags holds each triangle's edge to split next (0, 1 or 2), and outFlipPoints
        // holds its three squared edge lengths. outFlips marks the triangles to refine, and
        // SplitTriangle passes that mark on to the pieces.
        var outTriangleFlags = new byte[maxTriangleCount];
        var outFlips = new bool[maxTriangleCount];
        var outFlipPoints = new Vector32[maxTriangleCount];

        System.Array.Copy(triangles, outTriangles, triCount);

        int inVertexCountOrg = vertices.Length;
        int maxVertexCount = Math.Max(inVertexCountOrg * 6, 2000000);

        Vector32[] outVertices = new Vector32[maxVertexCount];
        System.Array.Copy(vertices, outVertices, inVertexCountOrg);

        // NeedsSplit returns false for unflagged triangles, so only flagged ones are ever queued
        // or reported. A null list flags every input triangle.
        if (trianglesOfInterest != null)
        {
            foreach (int x in trianglesOfInterest)
            {
                outFlips[x] = true;
            }
        }
        else
        {
            for (int i = 0; i < triCount; i++)
            {
                outFlips[i] = true;
            }
        }

        var queue = new Queue<int>(triCount);

        // Every triangle gets lengths and a longest edge, flagged or not, because an unflagged
        // neighbour can still be split by SplitTriangle and then needs valid values.
        for (int i = 0; i < triCount; i++)
        {
            ComputeEdgeLengths(i, outTriangles, outVertices, outTriangleFlags, outFlipPoints);

            // NeedsSplit compares squared lengths, so the limit is squared here. A limit of 2
            // gives 4, and an edge of length 3 (squared 9) qualifies.
            if (NeedsSplit(i, maxEdgeLength * maxEdgeLength, outFlipPoints, outFlips))
            {
                queue.Enqueue(i);
            }
        }

        int currentMaxVertexCount = outVertices.Length;
        int currentMaxTriangleCount = outTriangles.Length;
        int reallocationCount = 0;

        while (queue.Count > 0)
        {
            // shouldStop is checked before every split. Stopping early or running out of budget
            // still returns a compacted mesh with the splits done so far.
            if (shouldStop() || numOpsLeft <= 0)
            {
                break;
            }

            // One split can add up to four triangles, two on each side of the shared edge, so the
            // arrays grow before that could overflow. Growth multiplies capacity by 1.333, so
            // 5,000,000 becomes 6,665,000.
            if (triCount + 4 >= currentMaxTriangleCount)
            {
                GrowTriangleArrays(ref outTriangles, ref outFlipPoints, ref outTriangleFlags, ref outFlips);

                currentMaxTriangleCount = outTriangles.Length;
                MemoryCleaner.CollectGarbage();
                reallocationCount++;
            }

            // From here on inVertexCountOrg acts as the running vertex count. Each split adds
            // exactly one midpoint vertex.
            if (inVertexCountOrg + 1 >= currentMaxVertexCount)
            {
                GrowVertexArray(ref outVertices);
                currentMaxVertexCount = outVertices.Length;
                MemoryCleaner.CollectGarbage();
                reallocationCount++;
            }

            int triIndex = queue.Dequeue();

            // A queued triangle can be removed meanwhile as the neighbour of another split, so
            // entries already marked -2 are skipped.
            if (outTriangles[triIndex].Neighbors.First == -2)
            {
                continue; // dequeued a triangle that was already split!
            }

            SplitTriangle(triIndex, outTriangles, outVertices, outFlipPoints, outTriangleFlags,
                outFlips, ref inVertexCountOrg, ref triCount,
                out int i1, out int i2, out int i3, out int i4);

            // The budget is charged two per split, whether or not a neighbour was split too.
            numOpsLeft -= 2;

            // Only the new pieces are rechecked. Their flags come from the triangle they replaced,
            // so pieces of unflagged neighbours are not refined further.
            if (i1 != -1 && NeedsSplit(i1, maxEdgeLength * maxEdgeLength, outFlipPoints, outFlips))
            {
                queue.Enqueue(i1);
            }

            if (i2 != -1 && NeedsSplit(i2, maxEdgeLength * maxEdgeLength, outFlipPoints, outFlips))
            {
                queue.Enqueue(i2);
            }

            if (i3 != -1 && NeedsSplit(i3, maxEdgeLength * maxEdgeLength, outFlipPoints, outFlips))
            {
                queue.Enqueue(i3);
            }

            if (i4 != -1 && NeedsSplit(i4, maxEdgeLength * maxEdgeLength, outFlipPoints, outFlips))
            {
                queue.Enqueue(i4);
            }
        }

        // Vertices are only trimmed to the used count. Triangles marked -2 are dropped and the
        // rest are renumbered in order.
        Vector32[] optimizedVerts = new Vector32[inVertexCountOrg];
        System.Array.Copy(outVertices, optimizedVerts, inVertexCountOrg);

        int usedTriCount = 0;

        // oldToNew maps each index to its compacted position, or to -1 for a removed triangle.
        // With slots 0 and 2 live and slot 1 removed, the map is 0, -1, 1.
        var oldToNew = new int[triCount];

        for (int i = 0; i < triCount; i++)
        {
            if (outTriangles[i].Neighbors.First != -2)
            {
                oldToNew[i] = usedTriCount;
                usedTriCount++;
            }
            else
            {
                oldToNew[i] = -1;
            }
        }

        var optimizedTris = new Triangle[usedTriCount];

        // The output list is cleared only when a trianglesOfInterest list was given. Otherwise new
        // indices are appended to whatever it already holds.
        if (trianglesOfInterest != null && trianglesOfInterestOut != null)
        {
            trianglesOfInterestOut.Clear();
        }

        for (int i = 0; i < triCount; i++)
        {
            int newindex = oldToNew[i];

            if (newindex != -1)
            {
                optimizedTris[newindex] = outTriangles[i];

                // Border edges keep -1, and every other neighbour index is renumbered through
                // oldToNew.
                if (optimizedTris[newindex].Neighbors.First != -1)
                {
                    optimizedTris[newindex].Neighbors.First = oldToNew[optimizedTris[newindex].Neighbors.First];
                }

                if (optimizedTris[newindex].Neighbors.Second != -1)
                {
                    optimizedTris[newindex].Neighbors.Second = oldToNew[optimizedTris[newindex].Neighbors.Second];
                }

                if (optimizedTris[newindex].Neighbors.Third != -1)
                {
                    optimizedTris[newindex].Neighbors.Third = oldToNew[optimizedTris[newindex].Neighbors.Third];
                }

                // Records where each surviving flagged triangle landed, including pieces created
                // from flagged triangles.
                if (trianglesOfInterestOut != null && outFlips[i])
                {
                    trianglesOfInterestOut.Add(newindex);
                }
            }
        }

        MemoryCleaner.CollectGarbage();

        return new Tuple<Vector32[], Triangle[]>(optimizedVerts, optimizedTris);
    }

    /// <summary>
    /// Grows all four per-triangle arrays to the same length so one triangle index stays valid in
    /// each. The bool and byte arrays use Buffer.BlockCopy, whose byte count equals their element
    /// count.
    /// </summary>
    private static void GrowTriangleArrays(ref Triangle[] triangles, ref Vector32[] edgeLengths, ref byte[] longestEdges, ref bool[] flags)
    {
        int newMax = (int)(triangles.Length * 1.333f);
        var tmpTris = new Triangle[newMax];
        System.Array.Copy(triangles, 0, tmpTris, 0, triangles.Length);
        triangles = tmpTris;

        var tmpVerts = new Vector32[newMax];
        System.Array.Copy(edgeLengths, 0, tmpVerts, 0, edgeLengths.Length);
        edgeLengths = tmpVerts;

        var t2 = new byte[newMax];
        System.Buffer.BlockCopy(longestEdges, 0, t2, 0, longestEdges.Length);
        longestEdges = t2;

        var t3 = new bool[newMax];
        System.Buffer.BlockCopy(flags, 0, t3, 0, flags.Length);
        flags = t3;
    }

    private static void GrowVertexArray(ref Vector32[] vertices)
    {
        // The vertex array uses the same 1.333 growth factor; new slots start as default vectors.
        int newMax = (int)(vertices.Length * 1.333f);
        var tmpPts = new Vector32[newMax];
        System.Array.Copy(vertices, tmpPts, vertices.Length);
        vertices = tmpPts;
    }

    /// <summary>
    /// Stores the squared lengths of edges first-second, second-third and third-first in X, Y and Z
    /// of edgeLengths, and records the longest as the edge to split. Edge 0 wins only when strictly
    /// longer than both others, so ties go to edge 1 or 2; an equilateral triangle gets 2.
    /// </summary>
    private static void ComputeEdgeLengths(int triIndex, Triangle[] triangles, Vector32[] vertices,
        byte[] longestEdges, Vector32[] edgeLengths)
    {
        var c = triangles[triIndex].Vertices;

        float ab = (vertices[c.First] - vertices[c.Second]).LengthSquared();
        float bc = (vertices[c.Second] - vertices[c.Third]).LengthSquared();
        float ca = (vertices[c.Third] - vertices[c.First]).LengthSquared();

        edgeLengths[triIndex].VectorX = ab;
        edgeLengths[triIndex].VectorY = bc;
        edgeLengths[triIndex].Z = ca;

        if (ab > bc && ab > ca)
        {
            longestEdges[triIndex] = 0;
        }
        else if (bc > ca)
        {
            longestEdges[triIndex] = 1;
        }
        else
        {
            longestEdges[triIndex] = 2;
        }
    }

    /// <summary>
    /// True only for a flagged triangle with at least one edge whose squared length exceeds the
    /// squared limit.
    /// </summary>
    private static bool NeedsSplit(int triIndex, float maxLengthSquared, Vector32[] edgeLengths, bool[] flags)
    {
        if (!flags[triIndex])
        {
            return false;
        }
        var c = edgeLengths[triIndex];
        return c.VectorX > maxLengthSquared || c.VectorY > maxLengthSquared || c.Z > maxLengthSquared;
    }

    /// <summary>
    /// Bisects the triangle's recorded edge and, when another triangle shares that edge, splits it
    /// at the same midpoint, giving up to four triangles at indices triangleCount to triangleCount
    /// + 3. The shared edge runs in opposite directions in the two triangles. So the first piece on
    /// this side meets the second piece on the other side and vice versa, which the First neighbour
    /// slots link below. Both originals end up marked -2.
    /// </summary>
    private static void SplitTriangle(int triIndex, Triangle[] triangles, Vector32[] vertices, Vector32[] edgeLengths, byte[] longestEdges, bool[] flags,
        ref int vertexCount, ref int triangleCount, out int newTri0, out int newTri1, out int newTri2, out int newTri3)
    {
        newTri0 = triangleCount;
        newTri1 = triangleCount + 1;
        newTri2 = triangleCount + 2;
        newTri3 = triangleCount + 3;

        int edge = longestEdges[triIndex];

        // Passing -1 makes SplitEdge create the midpoint. Its index and squared half-length are
        // then reused for the neighbour, so both sides share one vertex.
        int newPointIndex = SplitEdge(triIndex, triangles, vertices, edgeLengths, ref vertexCount, ref triangleCount, edge, longestEdges, -1, 0f, out float currError);

        bool vFlag = flags[triIndex];
        flags[newTri0] = vFlag;
        flags[newTri1] = vFlag;

        // The original's record is still intact because SplitEdge does not modify it, and the
        // neighbour still lists it, which GetNeighborSlot needs. Both must be read before the -2
        // mark at the end.
        int otherTri = triangles[triIndex].Neighbors[edge];

        if (otherTri != -1)
        {
            // The neighbour is split across the shared edge even when that is not its own longest
            // edge.
            int otherEdge = triangles[otherTri].GetNeighborSlot(triIndex);

            SplitEdge(otherTri, triangles, vertices, edgeLengths, ref vertexCount, ref triangleCount, otherEdge, longestEdges, newPointIndex, currError, out _);

            triangles[newTri0].Neighbors.First = newTri3;
            triangles[newTri1].Neighbors.First = newTri2;
            triangles[newTri2].Neighbors.First = newTri1;
            triangles[newTri3].Neighbors.First = newTri0;

            bool altFlag = flags[otherTri];
            flags[newTri2] = altFlag;
            flags[newTri3] = altFlag;

            triangles[otherTri].Neighbors = IntTriple.MinusTwo;
        }
        else
        {
            // On a border edge only two pieces exist, and their split edge has no neighbour.
            triangles[newTri0].Neighbors.First = -1;
            triangles[newTri1].Neighbors.First = -1;
        }

        triangles[triIndex].Neighbors = IntTriple.MinusTwo;
    }

    /// <summary>
    /// Replaces one triangle with two, A-M-C and M-B-C, where A to B is the given edge, C is the
    /// opposite corner and M is the midpoint (created when midPointIndex is -1). Squared lengths
    /// are derived rather than recomputed: both halves get halfLength, the inner edge M-C is
    /// measured, and the outer edges copy the parent's values. The pieces take the next two slots,
    /// and each piece's First neighbour is left -1 for the caller to link.
    /// </summary>
    private static int SplitEdge(int triIndex, Triangle[] triangles, Vector32[] vertices,
        Vector32[] edgeLengths, ref int vertexCount, ref int triangleCount, int edge, byte[] longestEdges, int midPointIndex, float halfLength, out float outHalfLength)
    {
        var triangle = triangles[triIndex];
        var corners = triangle.Vertices;
        var neighbors = triangle.Neighbors;

        // Edge k runs from corner k to corner (k+1) mod 3. For edge 2 the endpoints are corners 2
        // and 0, and corner 1 is opposite.
        int nextEdge = (edge + 1) % 3;
        int prevEdge = (edge + 2) % 3;

        int pointIndexA = corners[edge];
        int pointIndexB = corners[nextEdge];
        int pointIndexC = corners[prevEdge];

        var ptA = vertices[pointIndexA];
        var ptB = vertices[pointIndexB];
        var ptC = vertices[pointIndexC];

        Vector32 newP;

        if (midPointIndex == -1)
        {
            midPointIndex = vertexCount;

            vertices[vertexCount].VectorX = 0.5f * (ptA.VectorX + ptB.VectorX);
            vertices[vertexCount].VectorY = 0.5f * (ptA.VectorY + ptB.VectorY);
            vertices[vertexCount].Z = 0.5f * (ptA.Z + ptB.Z);
            vertexCount++;

            newP = vertices[midPointIndex];

            float dx = newP.VectorX - ptB.VectorX;
            float dy = newP.VectorY - ptB.VectorY;
            float dz = newP.Z - ptB.Z;

            // Squared distance from the midpoint to B, a quarter of the squared edge length: an
            // edge of squared length 16 gives 4.
            halfLength = dx * dx + dy * dy + dz * dz;
        }
        else
        {
            newP = vertices[midPointIndex];
        }

        var T0 = new Triangle(pointIndexA, midPointIndex, pointIndexC, triangle.Normal, -1, -1, -1);
        var T1 = new Triangle(midPointIndex, pointIndexB, pointIndexC, triangle.Normal, -1, -1, -1);

        int newTriID0 = triangleCount++;
        int newTriID1 = triangleCount++;

        float dx2 = newP.VectorX - ptC.VectorX;
        float dy2 = newP.VectorY - ptC.VectorY;
        float dz2 = newP.Z - ptC.Z;
        float dist2 = dx2 * dx2 + dy2 * dy2 + dz2 * dz2;

        outHalfLength = halfLength;

        var v = edgeLengths[triIndex];
        edgeLengths[newTriID0].VectorX = halfLength;
        edgeLengths[newTriID0].VectorY = dist2;
        // v[prevEdge] is the parent's C-to-A edge, which becomes slot 2 of A-M-C. v[nextEdge] is
        // B-to-C, which becomes slot 1 of M-B-C.
        edgeLengths[newTriID0].Z = v[prevEdge];

        edgeLengths[newTriID1].VectorX = halfLength;
        edgeLengths[newTriID1].VectorY = v[nextEdge];
        edgeLengths[newTriID1].Z = dist2;

        T0.Neighbors.Second = newTriID1;
        T1.Neighbors.Third = newTriID0;

        // Takes the parent's neighbours across the edges the pieces inherit: across prevEdge for
        // A-M-C and across nextEdge for M-B-C.
        if (edge == 0)
        {
            T0.Neighbors.Third = neighbors.Third;
            T1.Neighbors.Second = neighbors.Second;
        }
        else if (edge == 1)
        {
            T0.Neighbors.Third = neighbors.First;
            T1.Neighbors.Second = neighbors.Third;
        }
        else
        {
            T0.Neighbors.Third = neighbors.Second;
            T1.Neighbors.Second = neighbors.First;
        }

        // These outer neighbours still point at the parent, so they are repointed to the matching
        // piece.
        if (T0.Neighbors.Third != -1)
        {
            triangles[T0.Neighbors.Third].ReplaceNeighbor(triIndex, newTriID0);
        }

        if (T1.Neighbors.Second != -1)
        {
            triangles[T1.Neighbors.Second].ReplaceNeighbor(triIndex, newTriID1);
        }

        // Each piece's next edge to split is set to its inherited outer edge, not computed from
        // the new lengths.
        longestEdges[newTriID0] = 2;
        longestEdges[newTriID1] = 1;

        triangles[newTriID0] = T0;
        triangles[newTriID1] = T1;

        return midPointIndex;
    }
}
