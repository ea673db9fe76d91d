/// <summary>
/// Records a match position as an index, an offset and a length.
/// </summary>
internal struct MatchEntry
{
    public int Index;
    public int Offset;
    public int Length;
}
