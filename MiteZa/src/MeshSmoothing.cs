/*
 * Flags triangles that are long for their area and edges that are much shorter than their
 * triangle's other two sides. It then gathers connected flagged triangles into smoothing groups.
 * ApplyCreaseSmoothing chains the steps: MarkSharpEdges fills the flags, and BuildSmoothingGroups
 * grows groups breadth-first and writes group ids into triVisited and component. Each group then
 * finds its connections, projects points twice and tessellates its seams, with the new faces sent
 * to DebugDraw. The same vertex and triangle arrays are returned in a tuple.
 */
using System;
using System.Collections.Generic;

internal static class MeshSmoothing
{
	public static Tuple<Vector32[], Triangle[]> ApplyCreaseSmoothing(Func<bool> hasDropped, Vector32[] vertices, Triangle[] triangles, float cosThreshold, int maxIter, List<int> originalVertexs, List<int> originalfaces)
	{
		int vertexCount = vertices.Length;
		int meshCount = triangles.Length;
		int totalfs = triangles.Length;
		bool[] obtuseFlag = new bool[totalfs];
		// Three edge flags per triangle: edge k of triangle i sits at index i*3+k.
		bool[] obtuseEdge = new bool[totalfs * 3];
		MarkSharpEdges(vertices, triangles, obtuseFlag, obtuseEdge);
		int[] triVisited = new int[totalfs];
		int[] component = new int[totalfs];
		List<FaceGroup> conns = BuildSmoothingGroups(triangles, obtuseFlag, obtuseEdge, triVisited, component);
		foreach (var con in conns)
		{
			con.FindConnections(triangles, vertices, component, triVisited);
		}
		{
			// One valences array is shared by every group and by both ProjectPoints passes.
			int[] valences = new int[totalfs];
			foreach (var con in conns)
			{
				con.ProjectPoints(triangles, vertices, valences, cosThreshold);
			}
			foreach (var con in conns)
			{
				con.ProjectPoints(triangles, vertices, valences, cosThreshold);
			}
			List<Triangle2> faces3s = new List<Triangle2>();
			foreach (var con in conns)
			{
				if (con.Connections != null)
				{
					foreach (PatchTessellator seam in con.Connections)
					{
						// vertexCount and meshCount start at the array lengths and are passed by
						// ref, so each seam continues from the counts the previous seam left.
						seam.TessellateQuad(vertices, triangles, ref vertexCount, ref meshCount, cosThreshold, faces3s);
					}
				}
			}
			DebugDraw.AddItems(faces3s);
			var originalverts = triangles;
			foreach (var con in conns)
			{
				if (con.Connections != null)
				{
					foreach (PatchTessellator seam in con.Connections)
					{
						_ = originalverts[seam.FirstTag];
						_ = originalverts[seam.SecondTag];
					}
					if (con.Boundary != null)
					{
						foreach (int vtx in con.Boundary)
						{
							_ = originalverts[vtx];
						}
					}
				}
			}
			return new Tuple<Vector32[], Triangle[]>(vertices, triangles);
		}
	}

	public static void MarkSharpEdges(Vector32[] vertices, Triangle[] triangles, bool[] obtuseFlag, bool[] obtuseEdge)
	{
		int count = triangles.Length;
		// The same factor 20 serves both the squared-edge-to-area test and the side-length ratio
		// tests.
		float ratio = 20f;
		float area = 0f;
		Vector32 scratchA = Vector32.Zero;
		Vector32 scratchB = Vector32.Zero;
		Vector32 scratchC = Vector32.Zero;
		for (int i = 0; i < count; i++)
		{
			IntTriple tri = triangles[i].Vertices;
			Vector32 p0 = vertices[tri.First];
			Vector32 p1 = vertices[tri.Second];
			Vector32 p2 = vertices[tri.Third];
			area = ArcGeometry.ComputeArea(ref p0, ref p1, ref p2, ref scratchA, ref scratchB, ref scratchC);
			for (int k = 0; k < 3; k++)
			{
				int next = (k + 1) % 3;
				Vector32 edge = vertices[tri[next]] - vertices[tri[k]];
				// For example, area 0.5 and an edge of length 4 give 16 / 0.5 = 32 > 20, so the
				// triangle is flagged. A zero-area triangle gives an infinite quotient for any
				// nonzero edge and is also flagged.
				if (edge.LengthSquared() / area > ratio)
				{
					obtuseFlag[i] = true;
				}
			}
			Vector32 side = vertices[tri.Second] - vertices[tri.First];
			float len01 = side.Length();
			side = vertices[tri.Third] - vertices[tri.Second];
			float len12 = side.Length();
			side = vertices[tri.First] - vertices[tri.Third];
			float len20 = side.Length();
			// Edge 0 (First to Second) is flagged when both other sides are over 20 times longer.
			// For example, lengths 0.1, 3 and 3 give ratios of 30 and 30.
			if (len12 / len01 > ratio && len20 / len01 > ratio)
			{
				obtuseEdge[i * 3] = true;
			}
			if (len01 / len12 > ratio && len20 / len12 > ratio)
			{
				obtuseEdge[i * 3 + 1] = true;
			}
			if (len12 / len20 > ratio && len01 / len20 > ratio)
			{
				obtuseEdge[i * 3 + 2] = true;
			}
		}
	}

	public static List<FaceGroup> BuildSmoothingGroups(Triangle[] triangles, bool[] obtuseFlag, bool[] obtuseEdge, int[] triVisited, int[] component)
	{
		List<FaceGroup> groups = new List<FaceGroup>();
		int count = triangles.Length;
		bool[] visited = new bool[count];
		// CreaseAngle is in degrees and is converted to radians for Math.Cos; 30 degrees gives
		// about 0.866.
		float cosCrease = (float)Math.Cos(PrintSession.GetAppSettings().CreaseAngle * Math.PI / 180d);
		for (int i = 0; i < count; i++)
		{
			if (obtuseFlag[i] && !visited[i])
			{
				// Marking a triangle visited before queueing it keeps each triangle in at most one
				// group.
				visited[i] = true;
				Queue<int> pendings = new Queue<int>();
				pendings.Enqueue(i);
				FaceGroup group = new FaceGroup(groups.Count);
				group.AddMember(i, component);
				while (pendings.Count > 0)
				{
					int current = pendings.Dequeue();
					for (int k = 0; k < 3; k++)
					{
						int neighbor = triangles[current].Neighbors[k];
						// A neighbour of -1 means no neighbour on that edge. A flagged, unvisited
						// neighbour is considered only if current's own edge toward it is not
						// flagged.
						if (neighbor != -1 && !visited[neighbor] && obtuseFlag[neighbor] && !obtuseEdge[current * 3 + k])
						{
							int slot = triangles[neighbor].GetNeighborSlot(current);
							// GetNeighborSlot finds which of the neighbour's edges faces current,
							// so that edge's flag can be checked too. The neighbour joins only
							// when IsWithinDistance returns false for the two normals.
							if (!obtuseEdge[neighbor * 3 + slot] && !GeometryHelpers2.IsWithinDistance(cosCrease, ref triangles[current].Normal, ref triangles[neighbor].Normal))
							{
								visited[neighbor] = true;
								group.AddMember(neighbor, component);
								pendings.Enqueue(neighbor);
							}
						}
					}
				}
				if (group.Members.Count > 0)
				{
					group.AssignGroupIds(triVisited);
					groups.Add(group);
				}
			}
		}
		return groups;
	}
}
