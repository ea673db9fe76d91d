/// <summary>
/// Anti-aliasing rasterizer cell: the pixel column and row a segment crosses, with the cover
/// (signed height of the crossing) and area (twice the covered area, signed) it accumulates.
/// </summary>
internal struct Segment
{
    /// <summary>Column.</summary>
    public int aaxt;
    /// <summary>Row.</summary>
    public int aaxu;
    /// <summary>Cover.</summary>
    public int aaxv;
    /// <summary>Area.</summary>
    public int aaxw;

    public int X => aaxt;
    public int Cover => aaxv;
    public int Area => aaxw;

    /// <summary>Copies position, cover and area from another cell.</summary>
    public void aaya(Segment other)
    {
        aaxt = other.aaxt;
        aaxu = other.aaxu;
        aaxv = other.aaxv;
        aaxw = other.aaxw;
    }

    /// <summary>Takes the style of the given cell; plain cells carry no style.</summary>
    public void aayb(Segment style)
    {
    }

    /// <summary>True when (x, y) is a different cell from this one.</summary>
    public bool aayc(int x, int y, Segment style)
    {
        return x != aaxt || y != aaxu;
    }

    /// <summary>Resets to the "no cell" state: position at int.MaxValue, nothing accumulated.</summary>
    public void aaxz()
    {
        aaxt = int.MaxValue;
        aaxu = int.MaxValue;
        aaxv = 0;
        aaxw = 0;
    }
}
