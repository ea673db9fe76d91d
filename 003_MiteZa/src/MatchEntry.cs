/// <summary>
/// Records a match position as an index, an offset and a length.
/// </summary>
internal struct MatchEntry
{
    public int Position;
    public int DataIndex;
    public int Length;
    // Names LzEncodeBuffer (FCodePreview.cs) fills the entries under.
    public int startCount { get => Position; set => Position = value; }
    public int start { get => DataIndex; set => DataIndex = value; }
    public int setCount { get => Length; set => Length = value; }
}
