/// <summary>
/// Result of a segment/circle intersection: Index is the number of hits (0, 1 or 2), Start the
/// first hit along the segment and End the second.
/// </summary>
internal struct IndexedSegment
{
    public int Index;
    public Vector64 Start;
    public Vector64 End;

    public IndexedSegment(int index)
    {
        Index = index;
        Start = Vector64.Zero;
        End = Vector64.Zero;
    }

    public IndexedSegment(int index, Vector64 start)
    {
        Index = index;
        Start = start;
        End = Vector64.Zero;
    }
}
