/// <summary>
/// Copies a 3D position's coordinates together with the integer id passed as point2DId.
/// </summary>
public struct IndexedPoint
{
    public float X;

    public float Y;

    public float Z;

    public int Index;

    public IndexedPoint(ref Vector32 pos3d, int point2DId)
    {
        X = pos3d.X;
        Y = pos3d.Y;
        Z = pos3d.Z;
        Index = point2DId;
    }
}
