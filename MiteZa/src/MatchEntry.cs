/// <summary>
/// Three public int fields, start, startCount and setCount; a default instance has all three at
/// zero.
/// </summary>
internal struct MatchEntry
{
    public int start;
    public int startCount;
    public int setCount;
}
