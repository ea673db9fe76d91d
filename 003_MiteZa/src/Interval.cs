/// <summary>
/// Holds a pair of touch coordinates.
/// </summary>
internal struct Interval
{
    public float TouchX;
    public float TouchY;
}
