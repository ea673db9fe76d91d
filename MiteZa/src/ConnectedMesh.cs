/*
 * Converts triangle lists into an indexed mesh and analyses its connectivity. Corners are gathered
 * in a flat array with three entries per face, welded through a dictionary into shared vertices,
 * and then linked into neighbour slots by BuildCreaseEdges, which also fills the non-manifold,
 * border and crease data. The border edges then feed the two loop builders, which chain them into
 * loops and sort them into two lists that CollectLoops copies out. The component splitters walk
 * the Neighbors slots, and FindIntersections tests face pairs. Welding must come before
 * BuildCreaseEdges, which must come before the loop builders. All of these share the base mesh's
 * fields through the private properties below.
 */
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

[FileType(MiteZa.io.FTypes.FMesh)]
public partial class ConnectedMesh : FoldableMesh, IPersistable
{
	/// <summary>
	/// Builds the whole mesh at once: welding, neighbour links, creases and bounds are done by
	/// LoadTriangles.
	/// </summary>
	public ConnectedMesh(SKColor someColorInformation, List<Triangle2> theTriangles) : base(someColorInformation) => LoadTriangles(theTriangles);

	public ConnectedMesh(SKColor someColorInformation) : base(someColorInformation) { }

	public ConnectedMesh() { }

	/// <summary>
	/// The mesh adds no properties of its own, so WriteData and Render pass a depth count of 0 to
	/// TypeRegistry.
	/// </summary>
	public short PropertyCount => 0;

	/// <summary>
	/// Writes the base properties unless TypeRegistry.SkipBaseData is set; Render reads them back
	/// under the same test and in the same order, so the two must change together.
	/// </summary>
	public void WriteData(DataWriter sdr) {
		if (!TypeRegistry.SkipBaseData) {
			base.WriteProperties(sdr);
		}
		TypeRegistry.ApplyDepth(sdr, PropertyCount);
	}

	public void Render(ISettingsReader stringIndexer) {
		if (!TypeRegistry.SkipBaseData) {
			base.ReadProperties(stringIndexer);
		}
		TypeRegistry.LoadDepth(stringIndexer);
	}

	/// <summary>
	/// Turns a triangle list into the indexed mesh; a null list throws at the first Count.
	/// </summary>
	public void LoadTriangles(List<Triangle2> someTriangleData)
	{
		// Corner k of triangle i goes to slot i*3+k, the layout that WeldVertices reads; two
		// triangles give six slots.
		Vector32[] vertices = new Vector32[3 * someTriangleData.Count];
		// The face array has to exist before the loop, because the loop writes each face's Normal
		// through GetTriangles().
		SetTriangles(new Triangle[someTriangleData.Count]);
		for (int i = 0; i < someTriangleData.Count; i++)
		{
			// ComputeNormal is called on each input triangle first, so GetNormal returns a value
			// derived from its current corners.
			someTriangleData[i].ComputeNormal();
			GetTriangles()[i].Normal = someTriangleData[i].GetNormal();
			vertices[i * 3] = someTriangleData[i].VertexA;
			vertices[i * 3 + 1] = someTriangleData[i].VertexB;
			vertices[i * 3 + 2] = someTriangleData[i].VertexC;
		}
		// Welds with a PointComparer built from 0.0005f rather than exact equality, and with no
		// progress output.
		WeldVertices(vertices, 30, 30, isCancellable: false, new PointComparer(0.0005f));
		// Neighbour links need the vertex indices set by the weld, so this call must come second.
		BuildCreaseEdges(60, 40, false);
		RecomputeBounds();
	}

	/// <summary>
	/// Maps every corner to a shared vertex index, rewrites the faces' Vertices, lists faces that
	/// collapsed and replaces the vertex array. theVertices must hold three entries per existing
	/// face, and opInterval must not be zero because it divides the face count.
	/// </summary>
	public void WeldVertices(
		Vector32[] theVertices,
		int opCount,
		int opInterval,
		bool isCancellable,
		IEqualityComparer<Vector32> myVertexComparer)
	{
		// With no comparer the dictionary uses Vector32's own equality, so only corners that
		// compare equal are merged.
		var indexMap = myVertexComparer == null
			? new Dictionary<Vector32, int>(theVertices.Length)
			: new Dictionary<Vector32, int>(theVertices.Length, myVertexComparer);

		// Progress rule: the check below first fires at face 1 and then after about every step
		// faces. With 3000 faces and opInterval 30, step is 100, so it logs at faces 1, 101, 201
		// and so on.
		int interval = opCount;
		int step = FBaseMeshFaces.Length / opInterval;

		ResetTriangleIndices();
		// The collapsed-face list is rebuilt on every call, so faces reported by an earlier weld
		// do not remain in it.
		degenerateFaces = new List<int[]>();

		for (int theIndex = 0; theIndex < FBaseMeshFaces.Length; theIndex++)
		{
			for (int corner = 0; corner < 3; corner++)
			{
				int globalIndex = theIndex * 3 + corner;
				int myIndex = 0;

				// A new point gets the dictionary's count as its index. Corners p,q,r,q,r,s map to
				// 0,1,2,1,2,3 and leave four vertices.
				if (!indexMap.TryGetValue(theVertices[globalIndex], out myIndex))
				{
					indexMap.Add(theVertices[globalIndex], indexMap.Count);
					myIndex = indexMap.Count - 1;
				}

				FBaseMeshFaces[theIndex].Vertices[corner] = myIndex;
			}

			// A face with two corners welded into one vertex has no area; it is kept and listed for the checks.
			IntTriple face = FBaseMeshFaces[theIndex].Vertices;
			if (face.First == face.Second || face.Second == face.Third || face.Third == face.First)
			{
				degenerateFaces.Add(new int[] { face.First, face.Second, face.Third });
			}

			if (isCancellable && (interval - opCount) * step < theIndex)
			{
				interval++;
				Logger.Write(theIndex, FBaseMeshFaces.Length, ResourceStrings.LocalizedString186());
			}
		}

		// The vertex array is built from the dictionary's keys, and each index assigned above is
		// the count at the time its key was added.
		FBaseMeshVertices = indexMap.Keys.ToArray();
	}

	// The analysis below reads and fills the base mesh's arrays and defect lists under these names.
	private Triangle[] FBaseMeshFaces => triangles;
	private Vector32[] FBaseMeshVertices { get => vertices; set => vertices = value; }
	private HashSet<IndexPair> FNonManifoldEdges { get => nonManifoldEdges; set => nonManifoldEdges = value; }
	private HashSet<IndexPair> FBorderEdges { get => openEdges; set => openEdges = value; }
	private List<List<IndexPair>> FCreasedLines1 { get => boundaryLoops; set => boundaryLoops = value; }
	private List<List<IndexPair>> FCreasedLines2 { get => holeLoops; set => holeLoops = value; }
	/// <summary>
	/// Holds face indices found by BuildCreaseEdges, stored in the base's invertedFaces list.
	/// </summary>
	private List<int> FBorderVerticesStraight { get => invertedFaces; set => invertedFaces = value; }
	private List<GridCell2> FIntersectingFaces { get => intersectingPairs; set => intersectingPairs = value; }
	private List<DimensionLine> FIntersectionLines { get => dimensionLines; set => dimensionLines = value; }
	/// <summary>
	/// Filled by MarkCreaseVertices with the indices of faces it flags.
	/// </summary>
	private HashSet<int> FFlippedFaces { get => highlightedFaces; set => highlightedFaces = value; }

	/// <summary>
	/// Works like WeldVertices but on the arrays passed in: it rewrites theFaces' vertex indices in
	/// place and returns the new vertex array. It uses a tolerance comparer, lists no degenerate
	/// faces and logs no progress.
	/// </summary>
	public static Vector32[] WeldUniqueVertices(Triangle[] theFaces, Vector32[] theVertices, float theAccuracy)
	{
		var indexMap = new Dictionary<Vector32, int>(theVertices.Length, new PointComparer(theAccuracy));

		for (int i = 0; i < theFaces.Length; i++)
		{
			for (int j = 0; j < 3; j++)
			{
				int globalIndex = i * 3 + j;
				int myIndex = 0;

				if (!indexMap.TryGetValue(theVertices[globalIndex], out myIndex))
				{
					indexMap.Add(theVertices[globalIndex], indexMap.Count);
					myIndex = indexMap.Count - 1;
				}

				theFaces[i].Vertices[j] = myIndex;
			}
		}

		return indexMap.Keys.ToArray();
	}

	/// <summary>
	/// Links every face edge to one neighbouring face. Edges shared by more than two faces are
	/// recorded as non-manifold, edges with no partner are recorded as border edges, and
	/// neighbouring pairs that pass the crease test are handed to SetCreases. Vertex indices must
	/// already be welded.
	/// </summary>
	public void BuildCreaseEdges(int maxOpCount, int opInterval, bool isCancellable)
	{
		BuildAdjacency();

		// Used as a per-vertex list of face indices, so the faces on an edge are those found in
		// both endpoints' lists.
		List<int>[] vertexFaces = GetVertexTriangles();
		// The crease angle is turned into a cosine, so 30 degrees gives about 0.866 for the
		// IsWithinDistance test below.
		float creaseLimit = (float)Math.Cos(PrintSession.GetAppSettings().CreaseAngle * Math.PI / 180d);

		int interval = maxOpCount;
		// Unlike WeldVertices, a zero interval is replaced by 1 here, so it cannot divide by zero.
		int step = opInterval == 0 ? 1 : opInterval;
		int intervals = FBaseMeshFaces.Length / step;

		int i, j, el;

		IntTriple tri1;
		int vA2 = -1;
		int vB2 = -1;
		int vC2 = -1;

		int triIndex;

		List<int> foundIndices = new List<int>(10);
		int fij = 0;

		FNonManifoldEdges = new HashSet<IndexPair>();
		FBorderEdges = new HashSet<IndexPair>();

		FBorderVerticesStraight = new List<int>();

		List<Quad2> invalidEdges = new List<Quad2>();

		// All slots are cleared first, because the pass below only searches edges whose slot is
		// still -1. A face linked as a neighbour earlier has that edge skipped when its own turn
		// comes.
		for (i = 0; i < FBaseMeshFaces.Length; i++)
		{
			for (el = 0; el < 3; el++)
			{
				FBaseMeshFaces[i].Neighbors[el] = -1;
			}
		}

		for (i = 0; i < FBaseMeshFaces.Length; i++)
		{
			for (j = 0; j < 3; j++)
			{
				if (FBaseMeshFaces[i].Neighbors[j] == -1)
				{
					tri1 = FBaseMeshFaces[i].Vertices;
					// Edge j runs from corner j to corner j+1, and vC2 is the remaining corner.
					// For j == 2 the edge is Third to First and Second is opposite.
					if (j == 0)
					{
						vA2 = tri1.First;
						vB2 = tri1.Second;
						vC2 = tri1.Third;
					}
					else if (j == 1)
					{
						vA2 = tri1.Second;
						vB2 = tri1.Third;
						vC2 = tri1.First;
					}
					else
					{
						vA2 = tri1.Third;
						vB2 = tri1.First;
						vC2 = tri1.Second;
					}

					triIndex = -1;
					fij = 0;

					// Any face other than i that appears in both endpoints' lists shares this
					// edge. The first one becomes the candidate, and each further one makes the
					// edge non-manifold.
					foreach(int idPerTri1 in vertexFaces[vA2]){
						if (idPerTri1 != i)
						{
							foreach(int idPerTri2 in vertexFaces[vB2])
							{
								if (idPerTri2 != i && idPerTri1 == idPerTri2){
									if (triIndex == -1)
									{
										triIndex = idPerTri1;
									}
									else
									{
										// When a second sharing face appears, the first candidate
										// is copied into foundIndices, so fij counts every face on
										// the edge (2 after the second match).
										if (fij == 0)
										{
											foundIndices.Clear();
											foundIndices.Add(triIndex);
											fij++;
										}
										foundIndices.Add(idPerTri1);
										fij++;

										// Each non-manifold edge is stored once, whichever
										// direction it was found in.
										if (!FNonManifoldEdges.Contains(new IndexPair(vA2, vB2)) &&
											!FNonManifoldEdges.Contains(new IndexPair(vB2, vA2)))
										{
											FNonManifoldEdges.Add(new IndexPair(vA2, vB2));
										}
									}

									// A face whose third corner also matches vC2 uses the same
									// three vertices as face i; its index is kept, and repeats are
									// removed after the loop.
									if (FBaseMeshFaces[idPerTri1].GetOppositeVertex(vA2, vB2) == vC2)
									{
										FBorderVerticesStraight.Add(idPerTri1);
									}
								}
							}
						}
					}

					// On a non-manifold edge, the choice goes to the face that runs the edge in
					// the reverse direction and whose normal makes the largest angle with face
					// i's. If no face runs it in reverse, the first face found is kept.
					if (fij > 0)
					{
						triIndex = foundIndices[0];
						var longestDistance = float.MinValue;

						for (var el2 = 0; el2 < fij; el2++)
						{
							var currentTriangleIndex = foundIndices[el2];
							if (FBaseMeshFaces[currentTriangleIndex].HasReverseEdge(vA2, vB2))
							{
								var distanceCheck = MathUtil.AngleBetween(FBaseMeshFaces[i].Normal,
									FBaseMeshFaces[currentTriangleIndex].Normal);
								if (distanceCheck > longestDistance)
								{
									longestDistance = distanceCheck;
									triIndex = currentTriangleIndex;
								}
							}
						}
					}

					// Sets both sides of the link, with GetEdgeIndex giving the neighbour's slot
					// for this edge, so the neighbour skips the edge later.
					if (triIndex != -1)
					{
						FBaseMeshFaces[i].Neighbors[j] = triIndex;
						var el1 = FBaseMeshFaces[triIndex].GetEdgeIndex(vA2, vB2);
						FBaseMeshFaces[triIndex].Neighbors[el1] = i;

						// Pairs for which IsWithinDistance holds at the cosine limit are kept as
						// (vA, vB, face, neighbour) for SetCreases.
						if (GeometryHelpers2.IsWithinDistance(creaseLimit, ref FBaseMeshFaces[i].Normal, ref FBaseMeshFaces[triIndex].Normal))
						{
							Quad2 invalidEdge = new Quad2(vA2, vB2, i, triIndex);
							invalidEdges.Add(invalidEdge);
						}
					}
					else if (!FBorderEdges.Contains(new IndexPair(vA2, vB2, i)) &&
							!FBorderEdges.Contains(new IndexPair(vB2, vA2, i)))
					{
						FBorderEdges.Add(new IndexPair(vA2, vB2, i));
					}
				}
			}

			if (isCancellable && (interval - maxOpCount) * intervals < i)
			{
				interval++;
				Logger.Write(i, FBaseMeshFaces.Length, ResourceStrings.LocalizedString185());
			}
		}

		// A face can be recorded once for each edge it shares with face i, so repeats are removed.
		if (FBorderVerticesStraight.Count>0)
		{
			FBorderVerticesStraight = FBorderVerticesStraight.Distinct().ToList();
		}

		SetCreases(invalidEdges.ToArray());
	}

	/// <summary>
	/// Simple neighbour linking by full search: every edge of every face is compared against all
	/// other faces, about 3·n² tests. Only face i's own slot is set, and the first face found wins;
	/// edges with no match keep -1.
	/// </summary>
	public static void LinkNeighbors(Triangle[] faces)
	{
		int i, j, k;
		for (int n = 0; n < faces.Length; n++)
		{
			int o = 0;
			while (o < 3)
			{
				faces[n].Neighbors[o] = -1;
				o++;
			}
		}

		for (i = 0; i < faces.Length; i++)
		{
			for (j = 0; j < 3; j++)
			{
				if (faces[i].Neighbors[j] == -1)
				{
					// Edge j runs from corner j to corner (j+1) % 3, the same layout that
					// IsClosedManifold expects.
					int cornerToIgnore = j;
					int nextCorner = (j + 1) % 3;

					int thatVertex1 = faces[i].Vertices[cornerToIgnore];
					int thatVertex2 = faces[i].Vertices[nextCorner];

					for (k = 0; k < faces.Length; k++)
					{
						if (k != i && faces[k].ContainsEdge(thatVertex1, thatVertex2))
						{
							faces[i].Neighbors[j] = k;
							break;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns true only when every edge has a neighbour and that neighbour links back through the
	/// matching edge slot. An empty array returns true.
	/// </summary>
	public static bool IsClosedManifold(Triangle[] faces)
	{
		for (int i = 0; i < faces.Length; i++)
		{
			for (int j = 0; j < 3; j++)
			{
				if (faces[i].Neighbors[j] < 0)
				{
					return false;
				}

				int theIndex = faces[i].Neighbors[j];

				int cornerToIgnore = j;
				int nextCorner = (j + 1) % 3;

				int thatVertex1 = faces[i].Vertices[cornerToIgnore];
				int thatVertex2 = faces[i].Vertices[nextCorner];

				// Finds which slot of the neighbour holds this edge, so the back link can be
				// checked.
				int theCornerToIgnoreInTheOtherFace = faces[theIndex].GetEdgeIndex(thatVertex1, thatVertex2);

				if (i != faces[theIndex].Neighbors[theCornerToIgnoreInTheOtherFace])
				{
					return false;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Marks the edges of the listed triangles that border a triangle outside the list: flag A, B
	/// or C becomes true when that neighbour's index is not stained. Flags for neighbours that are
	/// -1 keep their old value.
	/// </summary>
	public static void MarkFlippedEdges(List<Triangle2> someTriangles, int expectedTriangleCount, bool[] stainedTriangles)
	{
		// A caller's array is written to, and marks from earlier calls stay in it. A null array is
		// replaced by a local one of expectedTriangleCount entries, which must exceed every index
		// used.
		if (stainedTriangles == null)
		{
			stainedTriangles = new bool[expectedTriangleCount];
		}

		foreach (Triangle2 someTriangle in someTriangles)
		{
			stainedTriangles[someTriangle.GetIndex()] = true;
		}

		foreach (Triangle2 item in someTriangles)
		{
			if (item.NeighborA != -1)
			{
				item.IsPinned = !stainedTriangles[item.NeighborA];
			}
			if (item.NeighborB != -1)
			{
				item.IsHidden = !stainedTriangles[item.NeighborB];
			}
			if (item.NeighborC != -1)
			{
				item.IsMarked = !stainedTriangles[item.NeighborC];
			}
		}
	}

	/// <summary>
	/// Splits the mesh into one new mesh per group of faces connected through Neighbors, with each
	/// new mesh in world coordinates. tC holds -2 for faces not yet taken and -1 for faces already
	/// assigned. An empty mesh yields an empty list.
	/// </summary>
	public List<ConnectedMesh> SplitComponents()
	{
		List<ConnectedMesh> meshes = new List<ConnectedMesh>();
		int nFAs;
		int nFBs;
		int i;
		int[] tC = new int[CountTriangles()];
		for (int i2 = 0; i2 < CountTriangles(); i2++)
		{
			tC[i2] = -2;
		}

		int iK = 0;
		int h2 = 0;
		Queue<int> qPI = new Queue<int>();
		List<int> pI = new List<int>();
		// iK counts the faces assigned so far, so the loop ends once every face belongs to a
		// component.
		while (iK < CountTriangles())
		{
			ConnectedMesh tMesh = new ConnectedMesh(GetColor());
			// The first component starts at face 0; later ones start at the lowest face index not
			// yet taken.
			if (iK == 0)
			{
				qPI.Enqueue(0);
			}
			else
			{
				int um;
				for (um = 0; um < CountTriangles(); um++)
				{
					if (tC[um] == -2)
					{
						qPI.Clear();
						qPI.Enqueue(um);
						break;
					}
				}
			}

			while (qPI.Count > 0)
			{
				var currentQueueIndex = qPI.Dequeue();
				for (i = 0; i < 3; i++)
				{
					if (GetTriangles()[currentQueueIndex].Neighbors[i] != -1)
					{
						int tA = GetTriangles()[currentQueueIndex].Neighbors[i];
						// The Contains test stops a face from being queued twice, because faces
						// are marked as taken only when dequeued.
						if (tC[tA] == -2 && !qPI.Contains(tA))
						{
							qPI.Enqueue(tA);
						}
					}
				}

				pI.Add(currentQueueIndex);
				tC[currentQueueIndex] = -1;
				iK++;
				h2++;
			}

			// h2 equals pI.Count here, so each collected face gets one slot in the new mesh.
			tMesh.SetTriangles(new Triangle[h2]);
			tMesh.ResetTriangleIndices();
			for (nFAs = 0; nFAs < pI.Count; nFAs++)
			{
				// Normals go through TransformNormal and corners through TransformToWorld, so each
				// new mesh is stored in world space.
				tMesh.GetTriangles()[nFAs].Normal = TransformNormal(GetTriangles()[pI[nFAs]].Normal);
			}

			Vector32[] tVs = new Vector32[pI.Count * 3];
			for (nFBs = 0; nFBs < pI.Count; nFBs++)
			{
				for (i = 0; i < 3; i++)
				{
					tVs[nFBs * 3 + i] = TransformToWorld(GetVertices()[GetTriangles()[pI[nFBs]].Vertices[i]]);
				}
			}

			// The corners are rewelded by exact equality, with no progress, before the component
			// gets its own neighbour links and bounds.
			tMesh.WeldVertices(tVs, 30, 30, isCancellable: false, null);
			tMesh.BuildCreaseEdges(30, 30, false);
			tMesh.RecomputeBounds();
			meshes.Add(tMesh);
			h2 = 0;
			pI.Clear();
		}

		return meshes;
	}

	/// <summary>
	/// Gives each face a component number by breadth-first search over Neighbors, and returns the
	/// label array with the number of components. Faces 0 and 1 linked together with face 2 alone
	/// give labels [0,0,1] and a count of 2.
	/// </summary>
	public Tuple<int[], int> LabelComponents(Func<bool> abortFunction)
	{
		int[] boundings = new int[GetTriangles().Length];
		Queue<int> queue = new Queue<int>();
		int index = 0;
		for (int j = 0; j < boundings.Length; j++)
		{
			boundings[j] = -1;
		}

		for (int i = 0; i < boundings.Length; i++)
		{
			if (boundings[i] == -1)
			{
				// The abort callback is checked before each new component starts. An abort returns
				// the labels so far, with the remaining faces still at -1.
				if (abortFunction != null && abortFunction())
				{
					return new Tuple<int[], int>(boundings, index);
				}

				queue.Clear();
				queue.Enqueue(i);
				while (queue.Count > 0)
				{
					int queueIndex = queue.Dequeue();
					// A face can be queued more than once, so one that already has a label is
					// skipped.
					if (boundings[queueIndex] != -1)
					{
						continue;
					}
					boundings[queueIndex] = index;

					for (var nextCorner = 0; nextCorner < 3; nextCorner++)
					{
						int currentNeighbourIndex = GetTriangles()[queueIndex].Neighbors[nextCorner];
						if (currentNeighbourIndex >= 0 && boundings[currentNeighbourIndex] == -1)
						{
							queue.Enqueue(currentNeighbourIndex);
						}
					}
				}

				index++;
			}
		}

		return new Tuple<int[], int>(boundings, index);
	}

	/// <summary>
	/// Joins the given meshes into one welded mesh in world space, then builds fresh neighbour
	/// links and creases across all of them. Points that compare equal under Vector32's own
	/// equality merge, even when they come from different meshes. The colour defaults to gray.
	/// </summary>
	public static ConnectedMesh CombineMeshes(List<FoldableMesh> meshes, SKColor? customColor)
	{
		if (!customColor.HasValue)
		{
			customColor = SKColors.Gray;
		}

		int sF = meshes.Sum(m => m.GetTriangles().Length);

		ConnectedMesh finalMesh = new ConnectedMesh(customColor.Value);

		finalMesh.SetTriangles(new Triangle[sF]);
		finalMesh.ResetTriangleIndices();

		Vector32[] sVs = new Vector32[sF * 3];
		int meshIndex = 0;
		int cornerIndex;
		foreach (FoldableMesh m2 in meshes)
		{
			for (int faces = 0; faces < m2.GetTriangles().Length; faces++)
			{
				// Each new face's Normal is taken from GetTransformedVertex for that face index.
				finalMesh.GetTriangles()[meshIndex].Normal = m2.GetTransformedVertex(faces);
				for (int corners = 0; corners < 3; corners++)
				{
					cornerIndex = corners;
					// Corners are laid out three per face, so WeldVertices can read them as it
					// does in LoadTriangles.
					sVs[meshIndex * 3 + corners] =
						m2.GetWorldVertexAt(m2.GetFaceVertex(faces, cornerIndex));
				}

				meshIndex++;
			}
		}

		// Both steps log progress here, with intervals of 30 and 35.
		finalMesh.WeldVertices(sVs, 30, 30, isCancellable: true, null);
		finalMesh.BuildCreaseEdges(60, 35, isCancellable: true);

		finalMesh.RecomputeBounds();

		return finalMesh;
	}

	/// <summary>
	/// Concatenates the meshes without welding: vertex and neighbour indices are shifted by the
	/// totals of the meshes before. Faces from different meshes are never linked to one another.
	/// With a first mesh of 8 vertices and 12 faces, the second mesh's vertex 0 becomes 8 and its
	/// neighbour 3 becomes 15.
	/// </summary>
	public static ConnectedMesh MergeMeshes(List<FoldableMesh> meshes, SKColor? customColor)
	{
		if (!customColor.HasValue)
		{
			customColor = SKColors.Gray;
		}

		ConnectedMesh finalMesh = new ConnectedMesh(customColor.Value);

		finalMesh.SetVertices(new Vector32[meshes.Sum(m => m.GetVertices().Length)]);
		finalMesh.SetTriangles(new Triangle[meshes.Sum(m => m.GetTriangles().Length)]);

		finalMesh.ResetTriangleIndices();

		int face;

		int vertexIndex = 0;
		int faceIndex = 0;
		int corner;
		foreach (FoldableMesh m in meshes)
		{
			for (face = 0; face < m.GetTriangles().Length; face++)
			{
				for (corner = 0; corner < 3; corner++)
				{
					finalMesh.GetTriangles()[faceIndex + face].Vertices[corner] =
						vertexIndex + m.GetTriangles()[face].Vertices[corner];
					// A missing neighbour stays -1 instead of being shifted into a real face
					// index.
					int neighbour = m.GetTriangles()[face].Neighbors[corner];
					finalMesh.GetTriangles()[faceIndex + face].Neighbors[corner] =
						neighbour == -1 ? -1 : faceIndex + neighbour;
				}
			}

			for (var i = 0; i < m.GetVertices().Length; i++)
			{
				// Vertices are moved to world space, and normals are then recomputed from them.
				finalMesh.GetVertices()[vertexIndex + i] = m.TransformToWorld(m.GetVertices()[i]);
			}

			vertexIndex += m.GetVertices().Length;
			faceIndex += m.GetTriangles().Length;
		}

		finalMesh.RecomputeNormals();
		finalMesh.RecomputeBounds();

		return finalMesh;
	}

	/// <summary>
	/// Chains the border edges into loops, each starting from the first unused edge and following
	/// edges whose start equals the current end. A chain that reaches a dead end is dropped, and
	/// its edges stay used. Fewer than two border edges leave both loop lists empty.
	/// </summary>
	public void BuildBoundaryLoops()
	{
		FCreasedLines1 = new List<List<IndexPair>>();
		FCreasedLines2 = new List<List<IndexPair>>();
		List<IndexPair> edgeList;
		List<IndexPair> nextEdgeList;
		IndexPair correspondingEdge;
		bool isClosedLoop;
		List<List<IndexPair>> edgeLists = new List<List<IndexPair>>();
		if (FBorderEdges == null)
		{
			return;
		}
		if (FBorderEdges.Count < 2)
		{
			return;
		}
		nextEdgeList = new List<IndexPair>();
		edgeList = FBorderEdges.ToList();
		IndexPair selectedEdge;
		// Edges are taken until one remains, so a single leftover edge never starts a chain.
		while (edgeList.Count > 1)
		{
			selectedEdge = edgeList[0];
			IndexPair currentEdge = edgeList[0];
			edgeList.Remove(currentEdge);
			nextEdgeList.Add(currentEdge);
			isClosedLoop = false;
			while (!isClosedLoop)
			{
				IndexPair? edgeResult = edgeList.Where(e => e.FirstIndex == currentEdge.SecondIndex).Cast<IndexPair?>().FirstOrDefault();
				if (edgeResult.HasValue)
				{
					correspondingEdge = edgeResult.Value;
					edgeList.Remove(correspondingEdge);
					IndexPair kk = new IndexPair(
							correspondingEdge.FirstIndex,
							correspondingEdge.SecondIndex,
							correspondingEdge.Marker);
					if (correspondingEdge.SecondIndex == currentEdge.SecondIndex)
					{
						kk = new IndexPair(
							correspondingEdge.SecondIndex,
							correspondingEdge.FirstIndex,
							correspondingEdge.Marker);
					}
					nextEdgeList.Add(kk);
					// The loop is closed once its last edge ends where the chain's first edge
					// began.
					if (kk.SecondIndex == selectedEdge.FirstIndex)
					{
						edgeLists.Add(nextEdgeList);
						nextEdgeList = new List<IndexPair>();
						isClosedLoop = true;
					}
					currentEdge = kk;
				}
				else
				{
					isClosedLoop = true;
					nextEdgeList = new List<IndexPair>();
				}
			}
		}
		foreach (List<IndexPair> edgesList in edgeLists)
		{
			bool lineIsStraight = true;
			// Loops of fewer than three edges go into neither list. The others are sorted by a
			// flatness test: if every ElementDelta lies in the plane of the first two, each dot
			// product with their cross product is 0 and the loop goes to FCreasedLines1. Any dot
			// product above 0.01 sends it to FCreasedLines2.
			if (edgesList.Count >= 3)
			{
				IndexPair edgepfG = edgesList[0];
				Vector32 somePf = edgepfG.ElementDelta(GetVertices());
				edgepfG = edgesList[1];
				Vector32 directionPf = Vector32.Cross(somePf, edgepfG.ElementDelta(GetVertices()));
				foreach (IndexPair edge2 in edgesList)
				{
					if (Vector32.Dot(edge2.ElementDelta(GetVertices()), directionPf) > 0.01f)
					{
						lineIsStraight = false;
						break;
					}
				}

				IndexPair edgeFm = edgesList[0];
				// The first face that contains the loop's first edge decides orientation: the same
				// direction keeps the loop, and the reverse direction flips the whole loop.
				foreach (Triangle currentMaterial in GetTriangles())
				{
					if (currentMaterial.HasDirectedEdge(edgeFm.FirstIndex, edgeFm.SecondIndex))
					{
						break;
					}

					if (currentMaterial.HasReverseEdge(edgeFm.FirstIndex, edgeFm.SecondIndex))
					{
						ReverseLoop(edgesList);
						break;
					}
				}

				if (lineIsStraight)
				{
					FCreasedLines1.Add(edgesList);
				}
				else
				{
					FCreasedLines2.Add(edgesList);
				}
			}
		}
	}

	/// <summary>
	/// Returns new lists holding copies of the loops, those in FCreasedLines2 first and then those
	/// in FCreasedLines1. One of the loop builders must have filled both lists.
	/// </summary>
	public List<List<IndexPair>> CollectLoops()
	{
		List<List<IndexPair>> list2 = new List<List<IndexPair>>();
		List<IndexPair> list3;
		foreach (List<IndexPair> fCreasedLine in FCreasedLines2)
		{
			List<IndexPair> list = new List<IndexPair>();
			foreach (IndexPair item in fCreasedLine)
			{
				list.Add(item);
			}
			list2.Add(list);
		}
		foreach (List<IndexPair> fCreasedLine2 in FCreasedLines1)
		{
			list3 = new List<IndexPair>();
			foreach (IndexPair item2 in fCreasedLine2)
			{
				list3.Add(item2);
			}
			list2.Add(list3);
		}
		return list2;
	}

	/// <summary>
	/// Builds loops like BuildBoundaryLoops, but it never flips the edges it finds. It also notes
	/// branch vertices, where more than one unused edge starts, and cuts loops that pass through
	/// them into separate cycles.
	/// </summary>
	public void BuildBoundaryLoopsIndexed()
	{
		FCreasedLines1 = new List<List<IndexPair>>();
		FCreasedLines2 = new List<List<IndexPair>>();
		List<List<IndexPair>> edgeLists = new List<List<IndexPair>>();
		if (FBorderEdges == null) return;
		if (FBorderEdges.Count < 2) return;

		List<IndexPair> lineSegment = new List<IndexPair>();

		HashSet<int> branchVertices = new HashSet<int>();

		List<IndexPair> unvisitedEdge = FBorderEdges.ToList();

		while (unvisitedEdge.Count > 1)
		{
			int startVertex = unvisitedEdge[0].FirstIndex;
			int endVertex = unvisitedEdge[0].SecondIndex;

			lineSegment.Add(unvisitedEdge[0]);
			unvisitedEdge.RemoveAt(0);

			// The start vertex counts as a branch if another unused edge also leaves from it.
			if (unvisitedEdge.Count(e => e.FirstIndex == startVertex) > 0)
			{
				branchVertices.Add(startVertex);
			}

			var isClosedLoop = false;
			while (!isClosedLoop)
			{
				List<IndexPair> nextEdges = unvisitedEdge.Where(e => e.FirstIndex == endVertex).ToList();
				if (nextEdges.Count > 0)
				{
					if (nextEdges.Count > 1)
					{
						branchVertices.Add(endVertex);
					}

					// At a branch the first matching edge is followed, and the others are left for
					// later chains.
					var foundEdge = nextEdges[0];
					unvisitedEdge.Remove(foundEdge);
					lineSegment.Add(foundEdge);

					if (foundEdge.SecondIndex == startVertex)
					{
						// A loop that passed a branch vertex may hold several cycles, so
						// SplitLoopIntoCycles cuts it up; otherwise the loop is stored whole.
						if (branchVertices.Count > 0)
						{
							SplitLoopIntoCycles(lineSegment, branchVertices, edgeLists);
						}
						else
						{
							edgeLists.Add(lineSegment);
						}
						lineSegment = new List<IndexPair>();
						branchVertices = new HashSet<int>();
						isClosedLoop = true;
					}
					else
					{
						endVertex = foundEdge.SecondIndex;
					}
				}
				else
				{
					isClosedLoop = true;
					lineSegment = new List<IndexPair>();
				}
			}
		}

		bool isStraightLine;
		foreach (var edgesList in edgeLists)
		{
			isStraightLine = true;

			// The flatness test and the orientation step here match BuildBoundaryLoops.
			if (edgesList.Count >= 3)
			{
				var edgeEnforcer = edgesList[0];
				Vector32 firstVertex = edgeEnforcer.ElementDelta(GetVertices());
				edgeEnforcer = edgesList[1];
				Vector32 direction = Vector32.Cross(firstVertex, edgeEnforcer.ElementDelta(GetVertices()));

				foreach (IndexPair edge2 in edgesList)
				{
					if (Vector32.Dot(edge2.ElementDelta(GetVertices()), direction) >
						0.01f)
					{
						isStraightLine = false;
						break;
					}
				}

				IndexPair edgeEnforcerFinal = edgesList[0];
				foreach (Triangle currentMaterial in GetTriangles())
				{
					if (currentMaterial.HasDirectedEdge(edgeEnforcerFinal.FirstIndex, edgeEnforcerFinal.SecondIndex))
					{
						break;
					}

					if (currentMaterial.HasReverseEdge(edgeEnforcerFinal.FirstIndex,
						    edgeEnforcerFinal.SecondIndex))
					{
						ReverseLoop(edgesList);

						break;
					}
				}

				if (isStraightLine)
				{
					FCreasedLines1.Add(edgesList);
				}
				else
				{
					FCreasedLines2.Add(edgesList);
				}
			}
		}
	}

	/// <summary>
	/// Turns a loop around: each edge is swapped in place (IndexPair is a struct) and the order is
	/// reversed, so the edges still join end to start.
	/// </summary>
	private static void ReverseLoop(List<IndexPair> loop)
	{
		for (int k = 0; k < loop.Count; k++)
		{
			IndexPair edge = loop[k];
			edge.Swap();
			loop[k] = edge;
		}
		loop.Reverse();
	}

	/// <summary>
	/// Cuts the loop into chains at each edge that starts at a branch vertex, then joins the chains
	/// until they close. Closed chains are added to cycles; chains that never close are not added.
	/// With branch vertex a, the loop a-b-c-a-d-e-a splits into a-b-c-a and a-d-e-a, and each is
	/// already closed.
	/// </summary>
	public void SplitLoopIntoCycles(List<IndexPair> loop, HashSet<int> branchVertices, List<List<IndexPair>> cycles)
	{
		List<List<IndexPair>> chains = new List<List<IndexPair>>();
		List<IndexPair> chain = new List<IndexPair>();

		foreach (IndexPair edge in loop)
		{
			// The first edge never starts a split, even at a branch vertex, because the chain is
			// still empty.
			if (branchVertices.Contains(edge.FirstIndex) && chain.Count > 0)
			{
				chains.Add(chain);
				chain = new List<IndexPair>();
			}
			chain.Add(edge);
		}

		if (chain.Count > 0)
		{
			chains.Add(chain);
		}

		int attempts = 0;
		// This bound is set from the starting chain count and counts only rounds in which nothing
		// could be joined.
		int maxAttempts = chains.Count * chains.Count * chains.Count;
		while (chains.Count > 0 && attempts < maxAttempts)
		{
			int closedIndex = -1;
			for (int i = 0; i < chains.Count; i++)
			{
				if (chains[i][0].FirstIndex == chains[i][chains[i].Count - 1].SecondIndex)
				{
					closedIndex = i;
					break;
				}
			}

			if (closedIndex != -1)
			{
				cycles.Add(chains[closedIndex]);
				chains.RemoveAt(closedIndex);
				continue;
			}

			// A chain with exactly one follower, meaning one chain starting where it ends, is
			// joined to that follower first.
			int uniqueIndex = -1;
			for (int i = 0; i < chains.Count; i++)
			{
				if (chains.Count(c => c[0].FirstIndex == chains[i][chains[i].Count - 1].SecondIndex) == 1)
				{
					uniqueIndex = i;
					break;
				}
			}

			if (uniqueIndex > -1)
			{
				List<IndexPair> current = chains[uniqueIndex];
				List<List<IndexPair>> followers = chains.Where(c => c[0].FirstIndex == current[current.Count - 1].SecondIndex).ToList();
				if (followers.Count == 1)
				{
					current.AddRange(followers[0]);
					chains.Remove(followers[0]);
					continue;
				}
			}

			// Otherwise a chain with several followers is joined to the first of them.
			int branchIndex = -1;
			for (int i = 0; i < chains.Count; i++)
			{
				if (chains.Count(c => c[0].FirstIndex == chains[i][chains[i].Count - 1].SecondIndex) > 1)
				{
					branchIndex = i;
					break;
				}
			}

			if (branchIndex <= -1)
			{
				break;
			}

			List<IndexPair> branch = chains[branchIndex];
			List<List<IndexPair>> candidates = chains.Where(c => c[0].FirstIndex == branch[branch.Count - 1].SecondIndex).ToList();
			if (candidates.Count > 1)
			{
				branch.AddRange(candidates[0]);
				chains.Remove(candidates[0]);
			}
			else
			{
				attempts++;
			}
		}
	}

	/// <summary>
	/// Flags faces in two passes. The first pass flags faces whose stored Normal is more than 90
	/// degrees from the normal computed from their vertices. The second flags neighbours that do
	/// not run a shared edge in the opposite direction.
	/// </summary>
	public void MarkCreaseVertices()
	{
		FFlippedFaces = new HashSet<int>();

		for (int face = 0; face < GetTriangles().Length; face++)
		{
			if (MathUtil.AcosRad(Vector32.Dot(GetTriangles()[face].ComputeNormal(GetVertices()), GetTriangles()[face].Normal)) > Math.PI / 2)
			{
				FFlippedFaces.Add(face);
			}
		}

		for (int face = 0; face < GetTriangles().Length; face++)
		{
			for (int corner = 0; corner < 3; corner++)
			{
				if (GetTriangles()[face].Neighbors[corner] != -1)
				{
					int neighbour = GetTriangles()[face].Neighbors[corner];
					// The edge runs from corner c to corner c+1, wrapping from 2 back to 0.
					int startVertex = GetTriangles()[face].Vertices[corner];
					int endVertex = corner == 2
						? GetTriangles()[face].Vertices[0]
						: GetTriangles()[face].Vertices[corner + 1];

					int endCorner = -1;
					int startCorner = -1;
					for (int otherCorner = 0; otherCorner < 3; otherCorner++)
					{
						if (GetTriangles()[neighbour].Vertices[otherCorner] == endVertex)
						{
							endCorner = otherCorner;
						}
						if (GetTriangles()[neighbour].Vertices[otherCorner] == startVertex)
						{
							startCorner = otherCorner;
						}
					}

					// A consistent neighbour holds the end vertex one corner before the start
					// vertex, so (end, start) is (0,1), (1,2) or (2,0). For face (5,6,7) and edge
					// 5 to 6, neighbour (6,5,9) passes and neighbour (5,6,9) is flagged; so is a
					// neighbour missing either vertex.
					if ((endCorner != 0 || startCorner != 1) &&
						(endCorner != 1 || startCorner != 2) &&
						(endCorner != 2 || startCorner != 0))
					{
						FFlippedFaces.Add(neighbour);
					}
				}
			}
		}
	}

	/// <summary>
	/// Finds pairs of faces that intersect and the segments they cross along, each unordered pair
	/// being tested once. Below 1500 faces every pair is tested directly; larger meshes go through
	/// a uniform grid.
	/// </summary>
	public void FindIntersections()
	{
		FIntersectingFaces = new List<GridCell2>();
		FIntersectionLines = new List<DimensionLine>();

		if (GetTriangles().Length < 1500)
		{
			for (int first = 0; first < GetTriangles().Length; first++)
			{
				for (int second = first; second < GetTriangles().Length; second++)
				{
					if (first != second)
					{
						// A null result is treated as no intersection, and a hit may come without
						// a segment.
						Tuple<bool, DimensionLine?> result = Intersections.GetTriangleIntersectionSegment(GetVertices(), GetTriangles()[first], GetTriangles()[second], first, second);
						if (result != null && result.Item1)
						{
							FIntersectingFaces.Add(new GridCell2(first, second));
							if (result.Item2.HasValue)
							{
								FIntersectionLines.Add(result.Item2.Value);
							}
						}
					}
				}
			}
			return;
		}

		// The grid has 200 cells along each axis of the bounds, which is 8,000,000 cell lists.
		// With an X extent of 100, a cell is 0.5 wide, so a vertex 37.3 past the minimum falls in
		// cell 74.
		Vector32 size = GetBounds().GetSize();
		int resolution = 200;
		float cellX = size.X / resolution;
		float cellY = size.Y / resolution;
		float cellZ = size.Z / resolution;
		Vector32 min = GetBounds().GetMin();

		List<int>[,,] grid = new List<int>[resolution, resolution, resolution];
		for (int x = 0; x < resolution; x++)
		{
			for (int y = 0; y < resolution; y++)
			{
				for (int z = 0; z < resolution; z++)
				{
					grid[x, y, z] = new List<int>();
				}
			}
		}

		// Each face goes into every cell of its bounding box, so crossing faces share a cell even
		// when their corners do not; lowCells keeps the box's first cell for the pair test below.
		int[,] lowCells = new int[GetTriangles().Length, 3];
		for (int face = 0; face < GetTriangles().Length; face++)
		{
			// Each face's cell box starts inverted, so the min and max over its corners replace
			// both ends.
			int[] low = { resolution - 1, resolution - 1, resolution - 1 };
			int[] high = { 0, 0, 0 };
			for (int corner = 0; corner < 3; corner++)
			{
				Vector32 vertex = GetVertices()[GetTriangles()[face].Vertices[corner]];
				int x = (int)((vertex.X - min.X) / cellX);
				int y = (int)((vertex.Y - min.Y) / cellY);
				int z = (int)((vertex.Z - min.Z) / cellZ);
				// A vertex on the upper bound divides to exactly 200 and is clamped into the last
				// cell, 199.
				if (x >= resolution)
				{
					x = resolution - 1;
				}
				if (x < 0)
				{
					x = 0;
				}
				if (y >= resolution)
				{
					y = resolution - 1;
				}
				if (y < 0)
				{
					y = 0;
				}
				if (z >= resolution)
				{
					z = resolution - 1;
				}
				if (z < 0)
				{
					z = 0;
				}
				low[0] = Math.Min(low[0], x); low[1] = Math.Min(low[1], y); low[2] = Math.Min(low[2], z);
				high[0] = Math.Max(high[0], x); high[1] = Math.Max(high[1], y); high[2] = Math.Max(high[2], z);
			}
			for (int x = low[0]; x <= high[0]; x++)
			{
				for (int y = low[1]; y <= high[1]; y++)
				{
					for (int z = low[2]; z <= high[2]; z++)
					{
						grid[x, y, z].Add(face);
					}
				}
			}
			for (int axis = 0; axis < 3; axis++)
			{
				lowCells[face, axis] = low[axis];
			}
		}

		List<GridCell2>[] seams = new List<GridCell2>[resolution];
		List<DimensionLine>[] points = new List<DimensionLine>[resolution];
		for (int slice = 0; slice < resolution; slice++)
		{
			points[slice] = new List<DimensionLine>();
			seams[slice] = new List<GridCell2>();
		}

		// Each x slice writes only its own seams and points lists, and the grid and lowCells are
		// only read here, so no list is written by two threads.
		Parallel.For(0, resolution, x =>
		{
			for (int y = 0; y < resolution; y++)
			{
				for (int z = 0; z < resolution; z++)
				{
					List<int> cell = grid[x, y, z];
					for (int first = 0; first < cell.Count; first++)
					{
						for (int second = first; second < cell.Count; second++)
						{
							if (first != second)
							{
								int firstFace = cell[first];
								int secondFace = cell[second];
								// A pair is tested only in the first cell both boxes share, so it is recorded once.
								if (Math.Max(lowCells[firstFace, 0], lowCells[secondFace, 0]) != x || Math.Max(lowCells[firstFace, 1], lowCells[secondFace, 1]) != y || Math.Max(lowCells[firstFace, 2], lowCells[secondFace, 2]) != z)
								{
									continue;
								}
								Tuple<bool, DimensionLine?> result = Intersections.GetTriangleIntersectionSegment(GetVertices(), GetTriangles()[firstFace], GetTriangles()[secondFace], firstFace, secondFace);
								if (result != null && result.Item1)
								{
									seams[x].Add(new GridCell2(firstFace, secondFace));
									if (result.Item2.HasValue)
									{
										points[x].Add(result.Item2.Value);
									}
								}
							}
						}
					}
				}
			}
		});

		// Slices are appended in x order, so the result order does not depend on how the threads
		// ran.
		for (int slice = 0; slice < resolution; slice++)
		{
			FIntersectingFaces.AddRange(seams[slice]);
			FIntersectionLines.AddRange(points[slice]);
		}
	}
}
