/// <summary>
/// A closed range [Min, Max], e.g. the projection of a shape onto an axis.
/// </summary>
internal struct Interval
{
    public float Min;
    public float Max;
}
