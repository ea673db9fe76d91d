public struct RecordHeader {
    public bool IsActive;
    public int Index;
    public int Length;
    /// <summary>
    /// Offset and Size are nint, so their width follows the process pointer size.
    /// </summary>
    public nint Offset;
    public nint Size;
}
