/// <summary>
/// Stores a node's thickness, anchor, rank and link index, which starts at -1.
/// </summary>
internal sealed class PolylineNode
{
    public float Thickness;
    public Vector32 Anchor;
    public int Rank;
    public int Link = -1;
}
