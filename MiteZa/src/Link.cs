/// <summary>
/// Pairs a source point with a target triangle; Index starts at -1.
/// </summary>
sealed class Link
{
    public LongPoint Source;
    public Triangle3 Target;
    public int Index = -1;

    public Link(LongPoint source, Triangle3 target)
    {
        Source = source;
        Target = target;
    }
}
