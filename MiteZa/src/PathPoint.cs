/// <summary>
/// A detected surface point for array and cross supports: position on the model and the surface
/// normal there. lkd and lke are the same two values under the names the cross-support code uses.
/// </summary>
internal sealed class PathPoint
{
    public Vector32 Position;
    public Vector32 Normal;

    public PathPoint(Vector32 position, Vector32 normal)
    {
        Position = position;
        Normal = normal;
    }

    public Vector32 lkd => Position;
    public Vector32 lke => Normal;
}
