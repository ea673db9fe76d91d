using System.Collections.Generic;

/// <summary>
/// The names ConnectedMesh's repair and analysis code uses for the mesh data and the analysis
/// results kept on FoldableMesh.
/// </summary>
public partial class ConnectedMesh
{
    private Triangle[] FBaseMeshFaces { get => triangles; set => triangles = value; }
    private Vector32[] FBaseMeshVertices { get => vertices; set => vertices = value; }
    private HashSet<IndexPair> FNonManifoldEdges { get => nonManifoldEdges; set => nonManifoldEdges = value; }
    private HashSet<IndexPair> FBorderEdges { get => openEdges; set => openEdges = value; }
    /// <summary>Faces that repeat a neighbour's edge with the same opposite vertex.</summary>
    private List<int> FBorderVerticesStraight { get => invertedFaces; set => invertedFaces = value; }
    /// <summary>Straight border loops.</summary>
    private List<List<IndexPair>> FCreasedLines1 { get => boundaryLoops; set => boundaryLoops = value; }
    /// <summary>The other border loops (holes).</summary>
    private List<List<IndexPair>> FCreasedLines2 { get => holeLoops; set => holeLoops = value; }
    private HashSet<int> FFlippedFaces { get => highlightedFaces; set => highlightedFaces = value; }
    private List<GridCell2> FIntersectingFaces { get => intersectingPairs; set => intersectingPairs = value; }
    private List<DimensionLine> FIntersectionLines { get => dimensionLines; set => dimensionLines = value; }
}
