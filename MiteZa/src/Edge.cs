/*
 * Edge is a mutable value type for an edge between two points, holding their indices, the two
 * source indices, the resolved point values and a normal with its transformed form. An edge is
 * built from raw indices or from a GridCell, and then Resolve fills in the normal from the source
 * triangles and the point values from the given array. Difference, its length and its normalized
 * form all derive from the two values, so they are only meaningful after Resolve or the GridCell
 * constructor has set them.
 */
using System;

public struct Edge : IEquatable<Edge>
{
    public int FirstIndex;
    public int SecondIndex;
    public int FirstSourceIndex;
    public int SecondSourceIndex;
    public Vector32 FirstValue;
    public Vector32 SecondValue;
    public Vector32 TransformedOffset;
    public Vector32 Offset;

    public Edge(int firstIndex, int secondIndex, int firstSourceIndex, int secondSourceIndex)
    {
        FirstIndex = firstIndex;
        SecondIndex = secondIndex;
        FirstSourceIndex = firstSourceIndex;
        SecondSourceIndex = secondSourceIndex;
        FirstValue = Vector32.Zero;
        SecondValue = Vector32.Zero;
        TransformedOffset = Vector32.Zero;
        Offset = Vector32.Zero;
    }

    /// <summary>
    /// The GridCell's row and column become the two point indices, its spans become the source
    /// indices, and Start and End fill Offset and TransformedOffset.
    /// </summary>
    public Edge(GridCell key)
    {
        FirstIndex = key.Row;
        SecondIndex = key.Column;
        FirstValue = key.GetFirst();
        SecondValue = key.GetSecond();
        TransformedOffset = key.End;
        Offset = key.Start;
        FirstSourceIndex = key.RowSpan;
        SecondSourceIndex = key.ColumnSpan;
    }

    /// <summary>
    /// A source index of -1 marks a missing triangle, and the normal is taken from whichever
    /// triangle exists. Otherwise the two triangle normals are summed and normalized. Because Edge
    /// is a struct, Resolve updates this copy and returns it, so callers use the return value.
    /// </summary>
    public Edge Resolve(FoldableMesh data, Vector32[] points, Vector32[] normals)
    {
        Vector32 coplanarNormal = Vector32.Zero;
        if (FirstSourceIndex == -1 && SecondSourceIndex != -1)
        {
            coplanarNormal = data.GetTriangles()[SecondSourceIndex].Normal;
        }
        else if (FirstSourceIndex != -1 && SecondSourceIndex == -1)
        {
            coplanarNormal = data.GetTriangles()[FirstSourceIndex].Normal;
        }
        else
        {
            coplanarNormal = (data.GetTriangles()[FirstSourceIndex].Normal
                + data.GetTriangles()[SecondSourceIndex].Normal).Normalized();
        }

        Offset = coplanarNormal;
        // TransformedOffset is derived from the new Offset, so this line must follow the
        // assignment above it.
        TransformedOffset = data.TransformNormal(Offset);
        FirstValue = points[FirstIndex];
        SecondValue = points[SecondIndex];
        return this;
    }

    // Gets the direction vector from the first point to the second
    public Vector32 Difference()
    {
        return SecondValue - FirstValue;
    }

    public float DifferenceAsFloat()
    {
        return Difference().Length();
    }

    public Vector32 DifferenceOffset()
    {
        return Difference().Normalized();
    }

    /// <summary>
    /// Only the indices and values trade places, while the source indices and the offsets stay as
    /// they are.
    /// </summary>
    public void Swap()
    {
        (FirstIndex, FirstValue, SecondIndex, SecondValue) = (SecondIndex, SecondValue, FirstIndex, FirstValue);
    }
    /// <summary>
    /// Equality compares the source indices and the resolved values only, so two edges with
    /// different point indices or offsets can still be equal.
    /// </summary>
    public bool Equals(Edge other)
    {
        var rhs = other;
        return (FirstSourceIndex == rhs.FirstSourceIndex && SecondSourceIndex == rhs.SecondSourceIndex && FirstValue == rhs.FirstValue && SecondValue == rhs.SecondValue);
    }
}
