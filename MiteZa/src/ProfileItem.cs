/// <summary>
/// An inner outline (hole) of a ProfileState island: its projected outline points, its pixel
/// outline and its grey level.
/// </summary>
internal sealed class ProfileItem
{
    private byte level;
    private System.Collections.Generic.List<Vector2> records;
    private LongPoint[] buffers;

    public byte GetLevel()
    {
        return level;
    }

    public void SetLevel(byte value)
    {
        level = value;
    }

    /// <summary>
    /// The projected outline points.
    /// </summary>
    public System.Collections.Generic.List<Vector2> GetRecords()
    {
        return records;
    }

    public void SetRecords(System.Collections.Generic.List<Vector2> value)
    {
        records = value;
    }

    public LongPoint[] GetBuffers()
    {
        return buffers;
    }

    public void SetBuffers(LongPoint[] value)
    {
        buffers = value;
    }
}
