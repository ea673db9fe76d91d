/*
 * Holds four ints as a mutable value type with field-by-field equality; X and Y also serve as
 * indices into a Vector32 array.
 */
using System;

public struct Quad2 : IEquatable<Quad2>
{
    public int X;
    public int Y;
    public int Z;
    public int W;
    public Quad2(int x, int y, int z, int w)
    {
        X = x;
        Y = y;
        Z = z;
        W = w;
    }

    /// <summary>
    /// Swaps within each pair, so (1,2,3,4) becomes (2,1,4,3).
    /// </summary>
    public void Swap()
    {
        int num = X;
        X = Y;
        Y = num;
        int num2 = Z;
        Z = W;
        W = num2;
    }

    public Vector32 ElementDifference(Vector32[] elements)
    {
        // Returns elements[Y] minus elements[X]; an out-of-range index throws.
        Vector32 obj = elements[Y];
        Vector32 obj2 = obj - elements[X];
        return obj2;
    }

    public bool Equals(Quad2 other)
    {
        if (other.X == X && other.Y == Y && other.Z == Z)
        {
            return other.W == W;
        }
        return false;
    }
}
