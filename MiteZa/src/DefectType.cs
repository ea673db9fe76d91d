/// <summary>
/// Mesh defect kinds with explicit values 0 to 9; Unknown is 0, so a zero-initialised value reads
/// as Unknown.
/// </summary>
internal enum DefectType
{
    Unknown = 0,
    NakedEdge = 1,
    PlanarHole = 2,
    NonPlanarHole = 3,
    NonManifoldEdge = 4,
    IntersectingFace = 5,
    InvertedNormal = 6,
    DegenerateFace = 7,
    DuplicateFace = 8,
    DisjointParts = 9,
}
