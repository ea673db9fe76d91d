/*
 * A mutable pair of ints, Start and End, that can also be read as Width and Height or by index 0
 * and 1. It supports comparing two ranges and picking the other end of the pair.
 */
using System;

public struct IntRange : IEquatable<IntRange>
{
    public int Start;
    public int End;
    /// <summary>
    /// Width and Height are plain aliases of Start and End, not sizes computed from them.
    /// </summary>
    public int Width => Start;
    public int Height => End;
    public IntRange(int n)
    {
        Start = n;
        End = n;
    }
    public IntRange(int nPele, int nPmat)
    {
        Start = nPele;
        End = nPmat;
    }
    /// <summary>
    /// Returns End when i equals Start, otherwise Start. For example, (3, 7) gives 7 for input 3
    /// and gives 3 for 7 or any other input.
    /// </summary>
    public int PickIfEqual(int i)
    {
        if (this.Start == i)
            return End;
        return Start;
    }
    public bool Equals(IntRange other)
    {
        // Equal only when both Start and End match.
        if (Start != other.Start)
            return false;

        return (End == other.End);
    }
    public int this[int nSortedPeleIndex]
    {
        get
        {
            // Index 0 maps to Start and 1 to End; any other index throws IndexOutOfRangeException,
            // both here and in the setter.
            if (nSortedPeleIndex == 0)
                return Start;
            if (nSortedPeleIndex == 1)
                return End;
            throw new IndexOutOfRangeException("Index out of range: " + nSortedPeleIndex);
        }
        set
        {
            if (nSortedPeleIndex == 0)
            {
                Start = value;
                return;
            }
            if (nSortedPeleIndex == 1)
            {
                End = value;
                return;
            }
            throw new IndexOutOfRangeException("Index out of range: " + nSortedPeleIndex);
        }
    }
}
