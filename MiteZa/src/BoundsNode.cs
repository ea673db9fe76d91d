/// <summary>
/// Node holding a Min/Max box, a Start/Count range, a ChildMask byte with room for eight flag bits,
/// and a Parent index.
/// </summary>
internal struct BoundsNode
{
    public Vector32 Min;
    public Vector32 Max;
    public int Start;
    public int Count;
    public byte ChildMask;
    public int Parent;
}
