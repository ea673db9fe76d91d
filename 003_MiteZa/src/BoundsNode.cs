/// <summary>
/// Node of a bounding hierarchy stored in an array, with children referred to by index rather than
/// by reference.
/// </summary>
internal struct BoundsNode
{
    public Vector32 Min;
    public Vector32 Max;
    public int FirstChild;
    public int SecondChild;
    public byte Axis;
    public int Depth;
}
