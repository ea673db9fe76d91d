/// <summary>
/// Holds two mutable Vector32 endpoints, Start and End, set together.
/// </summary>
internal sealed class PointPair2
{
    public Vector32 Start;
    public Vector32 End;
    public PointPair2(Vector32 start, Vector32 end)
    {
        Start = start;
        End = end;
    }
}
