/// <summary>
/// A detected surface point for array and cross supports: position on the model and the surface
/// normal there.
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

}
