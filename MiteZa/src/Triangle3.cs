/*
 * Triangle of integer points that keeps one neighbor link and one boolean mark per edge, used as a
 * mesh cell whose adjacency is walked and rewired by comparing vertices with IsSameAs. Edges are
 * named by their endpoints in A→B→C order, so NeighborAB lies across edge A-B. Most lookups fall
 * back to a default vertex or edge when nothing matches, instead of failing; GetOppositeVertex
 * throws instead. The cached bounds change only when UpdateBounds is called.
 */
using System;
using System.Collections.Generic;

internal sealed class Triangle3 {
    public LongPoint VertexA;

    public LongPoint VertexB;

    public LongPoint VertexC;

    public Triangle3 NeighborAB;

    public Triangle3 NeighborBC;

    public Triangle3 NeighborCA;

    public bool MarkAB;

    public bool MarkBC;

    public bool MarkCA;

    /// <summary>
    /// A new value is made for each instance, so two triangles with identical vertices still
    /// differ.
    /// </summary>
    public Guid Id;

    public LongPoint BoundsMin = new LongPoint(0L, 0L);

    public LongPoint BoundsMax = new LongPoint(0L, 0L);

    public List<Link> Segments = [];
    public Triangle3(LongPoint vertexA, LongPoint vertexB, LongPoint vertexC) {
        Id = Guid.NewGuid();
        VertexA = vertexA;
        VertexB = vertexB;
        VertexC = vertexC;
        UpdateBounds();
    }

    /// <summary>
    /// The vertices are public fields, so call this again after changing one. Example: (0,0), (4,1)
    /// and (2,5) give a minimum of (0,0) and a maximum of (4,5).
    /// </summary>
    public void UpdateBounds() {
        BoundsMin.X = Math.Min(VertexC.X, Math.Min(VertexA.X, VertexB.X));
        BoundsMin.Y = Math.Min(VertexC.Y, Math.Min(VertexA.Y, VertexB.Y));
        BoundsMax.X = Math.Max(VertexC.X, Math.Max(VertexA.X, VertexB.X));
        BoundsMax.Y = Math.Max(VertexC.Y, Math.Max(VertexA.Y, VertexB.Y));
    }

    public bool IsCounterClockwise()
        => PolygonMath.IsLeftTurn(ref VertexA, ref VertexB, ref VertexC);

    public long GetDoubledArea()
        => PolygonMath.CrossOf(ref VertexA, ref VertexB, ref VertexC);

    /// <summary>
    /// Zero-based: 1 gives B, 2 gives C, and any other index, including 0 or an out-of-range value,
    /// gives A.
    /// </summary>
    public LongPoint GetVertex(int index) {
        if (index == 1) {
            return VertexB;
        }

        if (index == 2) {
            return VertexC;
        }

        return VertexA;
    }

    /// <summary>
    /// One-based counterpart: 1 gives A, 2 gives B, and anything else gives C.
    /// </summary>
    public LongPoint GetVertexFromOne(int index) {
        if (index == 1) {
            return VertexA;
        }

        if (index == 2) {
            return VertexB;
        }

        return VertexC;
    }

    /// <summary>
    /// Returns the neighbor across the edge opposite the given vertex: A gives BC and C gives AB.
    /// B, or a point that is not a vertex, gives CA.
    /// </summary>
    public Triangle3 FindNeighborAcross(ref LongPoint vertex) {
        if (vertex.IsSameAs(ref VertexA)) {
            return NeighborBC;
        }

        if (vertex.IsSameAs(ref VertexC)) {
            return NeighborAB;
        }

        return NeighborCA;
    }

    public void ReplaceNeighbor(Triangle3 oldNeighbor, Triangle3 newNeighbor) {
        if (NeighborAB == oldNeighbor) {
            NeighborAB = newNeighbor;
            return;
        }

        if (NeighborBC == oldNeighbor) {
            NeighborBC = newNeighbor;
            return;
        }

        if (NeighborCA == oldNeighbor) {
            NeighborCA = newNeighbor;
            return;
        }
    }

    /// <summary>
    /// The edge is matched in reverse direction (to→from), which is how two triangles with the same
    /// winding see the edge they share. Each check is independent, so a point pair that matches no
    /// edge leaves all links unchanged.
    /// </summary>
    public void SetNeighbor(ref LongPoint from, ref LongPoint to, Triangle3 neighbor) {
        if (VertexA.IsSameAs(ref to) && VertexB.IsSameAs(ref from)) {
            NeighborAB = neighbor;
        }

        if (VertexB.IsSameAs(ref to) && VertexC.IsSameAs(ref from)) {
            NeighborBC = neighbor;
        }

        if (VertexC.IsSameAs(ref to) && VertexA.IsSameAs(ref from)) {
            NeighborCA = neighbor;
        }
    }

    public bool HasVertex(ref LongPoint vertex) {
        if (VertexA.IsSameAs(ref vertex) || VertexB.IsSameAs(ref vertex)) {
            return true;
        }

        return VertexC.IsSameAs(ref vertex);
    }

    /// <summary>
    /// Returns the first vertex the neighbor lacks, and throws when all three are shared.
    /// </summary>
    public LongPoint GetOppositeVertex(Triangle3 neighbor) {
        if (!neighbor.HasVertex(ref VertexA)) {
            return VertexA;
        }

        if (!neighbor.HasVertex(ref VertexB)) {
            return VertexB;
        }

        if (!neighbor.HasVertex(ref VertexC)) {
            return VertexC;
        }

        throw new Exception(StringPool.GetString(313718422));
    }

    /// <summary>
    /// A point that is not a vertex yields A and B.
    /// </summary>
    public void GetOtherVertices(ref LongPoint vertex, out LongPoint first, out LongPoint second) {
        if (VertexA.IsSameAs(ref vertex)) {
            first = VertexB;
            second = VertexC;
            return;
        }

        if (VertexB.IsSameAs(ref vertex)) {
            first = VertexA;
            second = VertexC;
            return;
        }

        first = VertexA;
        second = VertexB;
    }

    public LongPoint GetRemainingVertex(ref LongPoint first, ref LongPoint second) {
        if (!VertexA.IsSameAs(ref first) && !VertexA.IsSameAs(ref second)) {
            return VertexA;
        }

        if (!VertexB.IsSameAs(ref first) && !VertexB.IsSameAs(ref second)) {
            return VertexB;
        }

        return VertexC;
    }

    /// <summary>
    /// Cyclic successor A→B→C→A; a point that is not a vertex gives A.
    /// </summary>
    public LongPoint GetVertexAfter(ref LongPoint vertex) {
        if (VertexA.IsSameAs(ref vertex)) {
            return VertexB;
        }

        if (VertexB.IsSameAs(ref vertex)) {
            return VertexC;
        }

        return VertexA;
    }

    /// <summary>
    /// Returns the neighbor across the edge that starts at the vertex in A→B→C order; for example,
    /// B gives edge B-C.
    /// </summary>
    public Triangle3 FindNeighborByVertex(ref LongPoint vertex) {
        if (VertexA.IsSameAs(ref vertex)) {
            return NeighborAB;
        }

        if (VertexB.IsSameAs(ref vertex)) {
            return NeighborBC;
        }

        return NeighborCA;
    }

    public bool IsNeighbor(Triangle3 triangle) {
        if (NeighborAB == triangle || NeighborBC == triangle) {
            return true;
        }

        return NeighborCA == triangle;
    }

    public Triangle3 GetNeighbor(int index) {
        if (index == 1) {
            return NeighborAB;
        }

        if (index == 2) {
            return NeighborBC;
        }

        return NeighborCA;
    }

    /// <summary>
    /// True when every non-null neighbor links back to this triangle; null links are accepted.
    /// </summary>
    public bool IsConsistent() {
        if (NeighborAB != null && !NeighborAB.IsNeighbor(this)) {
            return false;
        }

        if (NeighborBC != null && !NeighborBC.IsNeighbor(this)) {
            return false;
        }

        if (NeighborCA != null && !NeighborCA.IsNeighbor(this)) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Tests the segment against each of the three edges. A segment lying wholly inside the
    /// triangle crosses no edge and gives false.
    /// </summary>
    public bool IntersectsSegment(PointPair segment) {
        if (PolygonMath.DoSegmentsProperlyIntersect(ref VertexA, ref VertexB, ref segment.First, ref segment.Second)) {
            return true;
        }

        if (PolygonMath.DoSegmentsProperlyIntersect(ref VertexB, ref VertexC, ref segment.First, ref segment.Second)) {
            return true;
        }

        if (PolygonMath.DoSegmentsProperlyIntersect(ref VertexC, ref VertexA, ref segment.First, ref segment.Second)) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Only checks that both endpoints are vertices, whatever the direction.
    /// </summary>
    public bool HasEdge(ref LongPoint from, ref LongPoint to)
        => HasVertex(ref from) && HasVertex(ref to);

    /// <summary>
    /// Unlike SetNeighbor, the edge is matched in its own direction, from→to.
    /// </summary>
    public void MarkEdge(ref LongPoint from, ref LongPoint to) {
        if (VertexA.IsSameAs(ref from) && VertexB.IsSameAs(ref to)) {
            MarkAB = true;
            return;
        }

        if (VertexB.IsSameAs(ref from) && VertexC.IsSameAs(ref to)) {
            MarkBC = true;
            return;
        }

        if (VertexC.IsSameAs(ref from) && VertexA.IsSameAs(ref to)) {
            MarkCA = true;
        }
    }

    /// <summary>
    /// An edge counts as open only when it has no neighbor and is unmarked, and one such edge is
    /// enough.
    /// </summary>
    public bool IsBoundaryTriangle() {
        if (NeighborAB == null && !MarkAB) {
            return true;
        }

        if (NeighborBC == null && !MarkBC) {
            return true;
        }

        if (NeighborCA == null && !MarkCA) {
            return true;
        }

        return false;
    }

    public void ClearMarks() {
        MarkAB = false;
        MarkBC = false;
        MarkCA = false;
    }
}
