/*
 * Stores one mesh triangle as three vertex indices, three neighbor triangle indices and a normal,
 * and answers topology and geometry queries about it. Vertex slots 0, 1 and 2 define edges 0
 * (v0-v1), 1 (v1-v2) and 2 (v2-v0), and neighbor slot i is the triangle across edge i; the edge,
 * adjacency and intersection methods all use this numbering. Geometric methods take a points array
 * indexed by the vertex indices, or explicit positions a, b and c for vertices 0, 1 and 2.
 * ComputeIntersection uses this layout to step a 2D ray from a triangle into the next one through
 * an edge or a vertex.
 */
using SkiaSharp;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

public struct Triangle : IEquatable<Triangle>
{
	/// <summary>
	/// Stored as given and never recomputed here; ComputeNormal derives one from positions but does
	/// not assign it.
	/// </summary>
	public Vector32 Normal;
	public IntTriple Vertices;
	/// <summary>
	/// Triangle indices in edge order, with -1 as the constructor default for an edge that has no
	/// neighbor.
	/// </summary>
	public IntTriple Neighbors;
	/// <summary>
	/// Indices and VertexIndices both return Vertices itself.
	/// </summary>
	public IntTriple Indices => this.Vertices;
	public IntTriple VertexIndices => this.Vertices;
	public Triangle(int vertex0, int vertex1, int vertex2, Vector32 normal, int neighbor0 = -1, int neighbor1 = -1, int neighbor2 = -1) {
		this.Neighbors = IntTriple.MinusOne;
		this.Vertices = new IntTriple(-1);
		this.Neighbors = new IntTriple(-1);
		this.Normal = normal;
		this.Vertices[0] = vertex0;
		this.Vertices[1] = vertex1;
		this.Vertices[2] = vertex2;
		this.Neighbors[0] = neighbor0;
		this.Neighbors[1] = neighbor1;
		this.Neighbors[2] = neighbor2;
	}
	/// <summary>
	/// Has all vertex indices 0 rather than -1, so IsDegenerate reports true for it.
	/// </summary>
	public static readonly Triangle Unset = new Triangle
	{
		Normal = Vector32.Zero,
		Vertices = IntTriple.Zero,
		Neighbors = IntTriple.MinusOne
	};
	public IEnumerable<int> EnumerateNeighbors() {
		for(int i = 0; i < 3; i++)
			yield return this.Neighbors[i];
	}
	public IEnumerable<int> EnumerateVertices() {
		for(int i = 0; i < 3; i++)
			yield return this.Vertices[i];
	}
	/// <summary>
	/// Returns the two slots other than the one holding neighbor; if neighbor is in no slot, slots
	/// 0 and 1 are returned.
	/// </summary>
	public IntRange GetNeighborsExcept(int neighbor) {
		if (this.Neighbors[0] == neighbor)
			return new IntRange(this.Neighbors[1], this.Neighbors[2]);
		else if (this.Neighbors[1] == neighbor)
			return new IntRange(this.Neighbors[0], this.Neighbors[2]);
		else
			return new IntRange(this.Neighbors[0], this.Neighbors[1]);
	}
	/// <summary>
	/// Undirected test: both indices only need to appear in some slot, in either order.
	/// </summary>
	public bool ContainsEdge(int vertexA, int vertexB) {
		if((this.Vertices[0] == vertexA) || (this.Vertices[1] == vertexA) || (this.Vertices[2] == vertexA)) {
			if((this.Vertices[0] == vertexB) || (this.Vertices[1] == vertexB) || (this.Vertices[2] == vertexB))
				return true;
		}
		return false;
	}
	/// <summary>
	/// Compares the normal as well, so two triangles with the same vertices and neighbors but
	/// different normals are unequal.
	/// </summary>
	public bool Equals(Triangle other) {
		if(!(other.Normal.Equals(this.Normal)))
			return false;
		if(!(other.Vertices.Equals(this.Vertices)))
			return false;
		if(!(other.Neighbors.Equals(this.Neighbors)))
			return false;
		return true;
	}
	/// <summary>
	/// Uses the normal argument, not the Normal field. Negating Z measures the angle from straight
	/// down; for example Z = -1 gives acos(1) = 0 degrees, which is within any non-negative limit.
	/// </summary>
	public bool IsNegativeSlopeWithin(Vector32 normal, float maxDegrees) {
		if((MathUtil.AcosRad(-normal.Z) * 180.0f / 3.1415927f) <= maxDegrees)
			return true;
		else
			return false;
	}
	/// <summary>
	/// Angle between the normal and +Z in degrees, e.g. Z = 0.5 gives 60 degrees; the result is
	/// meaningful only for a unit-length normal.
	/// </summary>
	public bool IsSlopeWithin(Vector32 normal, float maxDegrees) {
		if((MathUtil.AcosRad(normal.Z) * 180.0f / 3.1415927f) <= maxDegrees)
			return true;
		else
			return false;
	}
	/// <summary>
	/// Checks indices only; three distinct vertices at collinear positions still count as
	/// non-degenerate.
	/// </summary>
	public bool IsDegenerate() {
		if(this.Vertices[0] == this.Vertices[1] || this.Vertices[1] == this.Vertices[2])
			return true;
		if(this.Vertices[2] == this.Vertices[0])
			return true;
		return false;
	}
	/// <summary>
	/// The cross product (v1-v0) x (v2-v0) follows the right-hand rule, so the normal's side
	/// depends on winding order.
	/// </summary>
	public Vector32 ComputeNormal(Vector32[] points) {
		var edge1 = points[this.Vertices[1]] - points[this.Vertices[0]];
		var edge2 = points[this.Vertices[2]] - points[this.Vertices[0]];
		Vector32.Cross(ref edge1, ref edge2, out var normal);
		normal.Normalize();
		return normal;
	}
	public void ComputeNormal(Vector32[] points, out Vector32 normal) {
		var edge1 = points[this.Vertices[1]] - points[this.Vertices[0]];
		var edge2 = points[this.Vertices[2]] - points[this.Vertices[0]];
		Vector32.Cross(ref edge1, ref edge2, out normal);
		normal.Normalize();
	}
	public Vector32 ComputeCentroid(Vector32[] points) => (points[this.Vertices[0]] + points[this.Vertices[1]] + points[this.Vertices[2]]) / 3.0f;
	/// <summary>
	/// Any edge value other than 0 or 1 is treated as edge 2. GetSecondEdge gives the same pair as
	/// an IndexPair, and GetThirdEdge gives it reversed.
	/// </summary>
	public GridCell GetFirstEdge(int edge) {
		if(edge == 0)
			return new GridCell(this.Vertices[0], this.Vertices[1]);
		else if(edge == 1)
			return new GridCell(this.Vertices[1], this.Vertices[2]);
		else
			return new GridCell(this.Vertices[2], this.Vertices[0]);
	}
	/// <summary>
	/// Order-independent, and it returns 2 for any pair not matching edge 0 or 1, including pairs
	/// not on this triangle.
	/// </summary>
	public int GetEdgeIndex(int vertexA, int vertexB) {
		if(this.Vertices[0] == vertexA && this.Vertices[1] == vertexB) return 0;
		if(this.Vertices[0] == vertexB && this.Vertices[1] == vertexA) return 0;
		if(this.Vertices[2] == vertexB && this.Vertices[1] == vertexA) return 1;
		if(this.Vertices[1] == vertexB && this.Vertices[2] == vertexA) return 1;
		return 2;
	}
	/// <summary>
	/// Returns 2 when neighbor is in no slot.
	/// </summary>
	public int GetNeighborSlot(int neighbor) {
		if(this.Neighbors[0] == neighbor)
			return 0;
		if(this.Neighbors[1] == neighbor)
			return 1;
		return 2;
	}
	public IndexPair GetSecondEdge(int edge) {
		if(edge == 0)
			return new IndexPair(this.Vertices[0], this.Vertices[1]);
		else if(edge == 1)
			return new IndexPair(this.Vertices[1], this.Vertices[2]);
		else
			return new IndexPair(this.Vertices[2], this.Vertices[0]);
	}
	public IndexPair GetThirdEdge(int edge) {
		if(edge == 0)
			return new IndexPair(this.Vertices[1], this.Vertices[0]);
		else if(edge == 1)
			return new IndexPair(this.Vertices[2], this.Vertices[1]);
		else
			return new IndexPair(this.Vertices[0], this.Vertices[2]);
	}
	/// <summary>
	/// Falls back to Vertices[2] when the first two slots both hold vertexA or vertexB.
	/// </summary>
	public int GetOppositeVertex(int vertexA, int vertexB) {
		if(this.Vertices[0] != vertexA && this.Vertices[0] != vertexB)
			return this.Vertices[0];
		if(this.Vertices[1] != vertexA && this.Vertices[1] != vertexB)
			return this.Vertices[1];
		return this.Vertices[2];
	}
	/// <summary>
	/// Returns the other two vertices in cyclic order after vertex (slot 1 gives v2 then v0), which
	/// keeps the triangle's winding; an absent vertex yields v0 and v1.
	/// </summary>
	public void GetOtherVertices(int vertex, out int first, out int second) {
		if(this.Vertices[0] == vertex) {
			first = this.Vertices[1];
			second = this.Vertices[2];
			return;
		}
		if(this.Vertices[1] == vertex) {
			first = this.Vertices[2];
			second = this.Vertices[0];
		}
		else {
			first = this.Vertices[0];
			second = this.Vertices[1];
		}
	}
	/// <summary>
	/// Replaces only the first matching slot. Because Triangle is a struct, calling this on a copy
	/// leaves the stored triangle unchanged.
	/// </summary>
	public void ReplaceNeighbor(int oldNeighbor, int newNeighbor) {
		if(this.Neighbors.First == oldNeighbor)
			this.Neighbors.First = newNeighbor;
		else if(this.Neighbors.Second == oldNeighbor)
			this.Neighbors.Second = newNeighbor;
		else if(this.Neighbors.Third == oldNeighbor)
			this.Neighbors.Third = newNeighbor;
	}
	/// <summary>
	/// The point is not used.
	/// </summary>
	public float ComputeWeight(Vector32[] points, Vector32 point) => ArcGeometry.TriangleArea(ref points[this.Vertices[0]], ref points[this.Vertices[1]], ref points[this.Vertices[2]]);
	/// <summary>
	/// Shoelace formula on X and Y only, ignoring Z; for (0,0), (1,0) and (0,1) it gives 0.5*|0 +
	/// 1*(1-0) + 0| = 0.5.
	/// </summary>
	public float ComputeArea(ref Vector32 p0, ref Vector32 p1, ref Vector32 p2) {
		var area = 0.5f * Math.Abs((p0.X * (p1.Y - p2.Y)) +
				(p1.X * (p2.Y - p0.Y)) +
				(p2.X * (p0.Y - p1.Y)));
		return area;
	}
	/// <summary>
	/// The cross product length is twice the 3D area: the same unit right triangle gives 1, not
	/// 0.5.
	/// </summary>
	public float ComputeAreaMagnitude(Vector32[] points) {
		var edge1 = points[this.Vertices[1]] - points[this.Vertices[0]];
		var edge2 = points[this.Vertices[2]] - points[this.Vertices[0]];
		var magnitude = Vector32.Cross(edge1, edge2).Length();
		return magnitude;
	}
	/// <summary>
	/// Each cross product comes from the vectors from point to two vertices; inside the triangle
	/// all three point the same way, so both dot products are non-negative.
	/// </summary>
	public bool ContainsPoint(Vector32 a, Vector32 b, Vector32 c, Vector32 point) {
		var toA = a - point;
		var toB = b - point;
		var toC = c - point;
		var crossBC = Vector32.Cross(toB, toC);
		var crossCA = Vector32.Cross(toC, toA);
		var crossAB = Vector32.Cross(toA, toB);
		// A near-zero cross product means point is collinear with that vertex pair, so containment
		// becomes a segment test on that edge.
		if(crossAB.LengthSquared() < 0.000001f) {
			var lineAB = new DimensionLine(a, b, SKColors.Red, null, 1.0f, false, false);
			if(lineAB.Contains(point))
				return true;
			return false;
		}
		if(crossBC.LengthSquared() < 0.000001f) {
			var lineBC = new DimensionLine(b, c, SKColors.Red, null, 1.0f, false, false);
			if(lineBC.Contains(point))
				return true;
			return false;
		}
		if(crossCA.LengthSquared() < 0.000001f) {
			var lineAC = new DimensionLine(a, c, SKColors.Red, null, 1.0f, false, false);
			if(lineAC.Contains(point))
				return true;
			return false;
		}
		if(Vector32.Dot(crossBC, crossCA) < 0)
			return false;
		if(Vector32.Dot(crossBC, crossAB) < 0)
			return false;
		return true;
	}
	/// <summary>
	/// The point is first moved with LightBeam.SnapToLine, using direction and a; if the result is
	/// inside, it is returned, otherwise the nearest of the three per-edge closest points is
	/// returned.
	/// </summary>
	public Vector32 GetClosestPoint(Vector32 a, Vector32 b, Vector32 c, Vector32 point, Vector32 direction) {
		var snapped = new LightBeam(direction, a).SnapToLine(point);
		if(this.ContainsPoint(a, b, c, snapped))
			return snapped;
		var lineAB = new DimensionLine(a, b, SKColors.Purple, null, 1.0f, false, false);
		var lineBC = new DimensionLine(b, c, SKColors.Purple, null, 1.0f, false, false);
		var lineCA = new DimensionLine(c, a, SKColors.Purple, null, 1.0f, false, false);
		var closestAB = lineAB.ClosestPointOn(snapped);
		var closestBC = lineBC.ClosestPointOn(snapped);
		var closestCA = lineCA.ClosestPointOn(snapped);
		var offset = snapped - closestAB;
		var distanceAB = offset.Length();
		offset = snapped - closestBC;
		var distanceBC = offset.Length();
		offset = snapped - closestCA;
		var distanceCA = offset.Length();
		// Comparisons are strict, so tied distances drop through to the later branches.
		if((distanceAB < distanceBC) && (distanceAB < distanceCA))
			return closestAB;
		if((distanceBC < distanceAB) && (distanceBC < distanceCA))
			return closestBC;
		else
			return closestCA;
	}
	/// <summary>
	/// Matches the winding 0-&gt;1-&gt;2-&gt;0; HasReverseEdge matches the opposite direction, as a
	/// consistently wound neighbor holds a shared edge.
	/// </summary>
	public bool HasDirectedEdge(int from, int to) {
		if(this.Vertices[0] == from && this.Vertices[1] == to)
			return true;
		if(this.Vertices[1] == from && this.Vertices[2] == to)
			return true;
		if(this.Vertices[2] == from && this.Vertices[0] == to)
			return true;
		return false;
	}
	public bool HasReverseEdge(int from, int to) {
		if(this.Vertices[1] == from && this.Vertices[0] == to)
			return true;
		if(this.Vertices[2] == from && this.Vertices[1] == to)
			return true;
		if(this.Vertices[0] == from && this.Vertices[2] == to)
			return true;
		return false;
	}
	/// <summary>
	/// Logs the index, vertex indices, positions and neighbors; when point is given, it also logs
	/// the vertex index nearest to it by squared distance.
	/// </summary>
	public void LogDebugInfo(int index, Vector32 a, Vector32 b, Vector32 c, Vector32? point) {
		DebugDraw.LogDebugOutput(StringPool.GetString(313723539) + index);
		DebugDraw.LogDebugOutput(StringPool.GetString(313723525) + this.Vertices.First + StringPool.GetString(313757252) + this.Vertices.Second + StringPool.GetString(313757252) + this.Vertices.Third);
		DebugDraw.LogDebugOutput(StringPool.GetString(313723761) + CoreExtensions.ToFormattedString(a, StringPool.GetString(313723746)));
		DebugDraw.LogDebugOutput(StringPool.GetString(313723761) + CoreExtensions.ToFormattedString(b, StringPool.GetString(313723746)));
		DebugDraw.LogDebugOutput(StringPool.GetString(313723761) + CoreExtensions.ToFormattedString(c, StringPool.GetString(313723746)));
		if(point.HasValue) {
			var distanceA = (point.Value - a).LengthSquared();
			var distanceB = (point.Value - b).LengthSquared();
			var distanceC = (point.Value - c).LengthSquared();
			if(distanceA < distanceB && distanceA < distanceC)
				DebugDraw.LogDebugOutput(StringPool.GetString(313723739) + this.Vertices.First);
			else if(distanceB < distanceC)
				DebugDraw.LogDebugOutput(StringPool.GetString(313723699) + this.Vertices.Second);
			else
				DebugDraw.LogDebugOutput(StringPool.GetString(313723659) + this.Vertices.Third);
		}
		DebugDraw.LogDebugOutput(StringPool.GetString(313723872) + this.Neighbors.First + StringPool.GetString(313757252) + this.Neighbors.Second + StringPool.GetString(313757252) + this.Neighbors.Third);
	}
	/// <summary>
	/// Tests edges in the order AB, BC, CA and returns the first whose segment parameter is in
	/// [0,1], without checking Intersects or RayParameter; -1 means none.
	/// </summary>
	public int GetIntersectedEdge(Vector2 origin, Vector2 direction, Vector32 a, Vector32 b, Vector32 c) {
		var hitAB = GeometryHelpers.IntersectRayWithSegment(origin, direction, a, b);
		if(hitAB.SegmentParameter <= 1.0f && hitAB.SegmentParameter >= 0.0f)
			return 0;
		var hitBC = GeometryHelpers.IntersectRayWithSegment(origin, direction, b, c);
		if(hitBC.SegmentParameter <= 1.0f && hitBC.SegmentParameter >= 0.0f)
			return 1;
		var hitCA = GeometryHelpers.IntersectRayWithSegment(origin, direction, c, a);
		if(hitCA.SegmentParameter <= 1.0f && hitCA.SegmentParameter >= 0.0f)
			return 2;
		return -1;
	}
	public Intersection ComputeIntersection(Vector32 start, int fromEdge, Vector2 direction, Vector32 a, Vector32 b, Vector32 c, List<int>[] vertexTriangles) {
		var result = new Intersection
		{
			Start = start,
			Hit = false,
			FromEdge = fromEdge
		};
		direction.Normalize();
		// Starting at a vertex, only the opposite edge can be the exit: a uses edge 1 (b-c), b
		// uses edge 2 (a-c), c uses edge 0 (a-b). Edge is not set in this branch.
		if(start == a || start == b || start == c) {
			var segmentStart = b;
			var segmentEnd = c;
			var slot = 0;
			if(start == a) {
				segmentStart = b;
				segmentEnd = c;
				slot = 1;
			}
			else if(start == b) {
				segmentStart = a;
				segmentEnd = c;
				slot = 2;
			}
			else if(start == c) {
				segmentStart = a;
				segmentEnd = b;
				slot = 0;
			}
			var hit = GeometryHelpers.IntersectRayWithSegment(start.ToVector2(), direction, segmentStart, segmentEnd);
			if(hit.Intersects == true) {
				result.Point = hit.Point;
				result.Hit = true;
				// Triangles is filled only when the hit lies within the segment, so a hit on the
				// extended line sets Hit but leaves Triangles unset.
				if(hit.SegmentParameter >= 0.0f && hit.SegmentParameter <= 1.0f) {
					result.Triangles = new int[] { this.Neighbors[slot] };
				}
			}
		}
		else {
			var hitAB = GeometryHelpers.IntersectRayWithSegment(start.ToVector2(), direction, a, b);
			var hitBC = GeometryHelpers.IntersectRayWithSegment(start.ToVector2(), direction, b, c);
			var hitCA = GeometryHelpers.IntersectRayWithSegment(start.ToVector2(), direction, c, a);
			// fromEdge excludes the edge the ray entered through, and RayParameter > 0 keeps only
			// hits ahead of start.
			if(hitAB.Intersects == true && hitAB.SegmentParameter <= 1.0f && hitAB.SegmentParameter >= 0.0f && hitAB.RayParameter > 0.0f && fromEdge != 0) {
				result.Point = hitAB.Point;
				result.Hit = true;
				result.Edge = 0;
				// A segment parameter of exactly 0 or 1 means the ray passes through a vertex, so
				// every triangle around that vertex, taken from vertexTriangles, is a candidate;
				// otherwise it is the single neighbor across the edge.
				if(hitAB.SegmentParameter == 0.0f) {
					result.Triangles = vertexTriangles[this.Vertices[0]].ToArray();
				}
				else if(hitAB.SegmentParameter == 1.0f) {
					result.Triangles = vertexTriangles[this.Vertices[1]].ToArray();
				}
				else {
					result.Triangles = new int[] { this.Neighbors[0] };
				}
			}
			else if(hitBC.Intersects == true && hitBC.SegmentParameter <= 1.0f && hitBC.SegmentParameter >= 0.0f && hitBC.RayParameter > 0.0f && fromEdge != 1) {
				result.Point = hitBC.Point;
				result.Hit = true;
				result.Edge = 1;
				if(hitBC.SegmentParameter == 0.0f) {
					result.Triangles = vertexTriangles[this.Vertices[1]].ToArray();
				}
				else if(hitBC.SegmentParameter == 1.0f) {
					result.Triangles = vertexTriangles[this.Vertices[2]].ToArray();
				}
				else {
					result.Triangles = new int[] { this.Neighbors[1] };
				}
			}
			else if(hitCA.Intersects == true && hitCA.SegmentParameter <= 1.0f && hitCA.SegmentParameter >= 0.0f && hitCA.RayParameter > 0.0f && fromEdge != 2) {
				result.Point = hitCA.Point;
				result.Hit = true;
				result.Edge = 2;
				// For edge CA, parameter 0 is at c (Vertices[2]) and 1 is at a (Vertices[0]).
				if(hitCA.SegmentParameter == 0.0f) {
					result.Triangles = vertexTriangles[this.Vertices[2]].ToArray();
				}
				else if(hitCA.SegmentParameter == 1.0f) {
					result.Triangles = vertexTriangles[this.Vertices[0]].ToArray();
				}
				else {
					result.Triangles = new int[] { this.Neighbors[2] };
				}
			}
		}
		return result;
	}
}
