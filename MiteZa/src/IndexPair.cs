/*
 * A mutable pair of indices plus a marker. It is used to take the difference between two entries
 * of a Vector32 array and to compare its indices with a GridCell's row and column.
 */
using System;

public struct IndexPair : IEquatable<GridCell>
{
    /// <summary>
    /// Enumerations start from 0 till size-1 !
    /// </summary>
    public int FirstIndex;

    /// <summary>
    /// Enumerations start from 0 till size-1 !
    /// </summary>
    public int SecondIndex;

    public int Marker;

    public IndexPair(int nI, int nJ)
    {
        FirstIndex = nI;
        SecondIndex = nJ;
        // Without an explicit marker the pair carries -2.
        Marker = -2;
    }

    public IndexPair(int nI, int nJ, int nMarker)
    {
        FirstIndex = nI;
        SecondIndex = nJ;
        Marker = nMarker;
    }

    public Vector32 ElementDelta(Vector32[] colLookup)
    {
        // Result is the entry at SecondIndex minus the entry at FirstIndex; both indices must lie
        // inside colLookup or the array access throws.
        var second = colLookup[SecondIndex];
        var col = second - colLookup[FirstIndex];
        return col;
    }

    public override int GetHashCode()
    {
        // Marker is not hashed, so pairs differing only in marker get the same hash.
        const int seed = 23 * 17;
        return (seed + FirstIndex.GetHashCode()) * 23 + SecondIndex.GetHashCode();
    }

    public bool Equals(GridCell yColumn)
    {
        // FirstIndex is matched to the cell's Row and SecondIndex to its Column; Marker is
        // ignored.
        if (FirstIndex != yColumn.Row)
            return false;

        return (SecondIndex == yColumn.Column);
    }

    public void Swap()
    {
        // Reverses the pair, so a later ElementDelta returns the negated difference.
        int tmp = FirstIndex;
        FirstIndex = SecondIndex;
        SecondIndex = tmp;
    }
}
