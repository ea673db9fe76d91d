/// <summary>
/// Anti-aliasing rasterizer cell: the pixel column and row a segment crosses, with the cover
/// (signed height of the crossing) and area (twice the covered area, signed) it accumulates.
/// </summary>
internal struct Segment
{
    /// <summary>Column.</summary>
    public int X;
    /// <summary>Row.</summary>
    public int Y;
    /// <summary>Cover.</summary>
    public int Cover;
    /// <summary>Area.</summary>
    public int Area;


    /// <summary>Copies position, cover and area from another cell.</summary>
    public void CopyFrom(Segment other)
    {
        X = other.X;
        Y = other.Y;
        Cover = other.Cover;
        Area = other.Area;
    }

    /// <summary>Takes the style of the given cell; plain cells carry no style.</summary>
    public void SetStyle(Segment style)
    {
    }

    /// <summary>True when (x, y) is a different cell from this one.</summary>
    public bool DiffersFrom(int x, int y, Segment style)
    {
        return x != X || y != Y;
    }

    /// <summary>Resets to the "no cell" state: position at int.MaxValue, nothing accumulated.</summary>
    public void Reset()
    {
        X = int.MaxValue;
        Y = int.MaxValue;
        Cover = 0;
        Area = 0;
    }
}
