
/// <summary>
/// Stores dc as Target and copies curnr, maxnr and internalmaxnr unchanged into X, Y and Z, with no
/// checks.
/// </summary>
internal sealed class PlacedItem : ConnectionBase
{
    public ValueRange Target;
    public int X;
    public int Y;
    public int Z;

    public PlacedItem(int curnr, int maxnr, int internalmaxnr, ValueRange dc)
    {
        Target = dc;
        X = curnr;
        Y = maxnr;
        Z = internalmaxnr;
    }
}
