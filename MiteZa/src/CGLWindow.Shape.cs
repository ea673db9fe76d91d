/*
 * Describes one grid cell by row and column, with spans, position, visibility and lock flags, and
 * four Vector32 points, two of them reached only through get and set methods. Two cells compare
 * equal and hash alike when their Row and Column match, whatever their other fields hold.
 */
using System;

using SkiaSharp;
using System.Security.Cryptography;

public struct GridCell : IEquatable<GridCell>
{
    public float Left;
    public float Top;
    public int Row;
    public int Column;
    public int RowSpan;
    public int ColumnSpan;
    public bool IsVisible;
    public bool IsLocked;
    private Vector32 _first;
    private Vector32 _second;
    public Vector32 Start;
    public Vector32 End;

    public GridCell(int row, int column)
    {
        Row = row;
        Column = column;
        Start = default(Vector32);
        RowSpan = 0;
        ColumnSpan = 0;
        IsVisible = false;
        IsLocked = false;
        SetFirst(default(Vector32));
        SetSecond(default(Vector32));
        End = default(Vector32);
        Left = 0;
        Top = 0;
    }
    readonly public Vector32 GetFirst()
    {
        return _first;
    }

    public void SetFirst(Vector32 value)
    {
        _first = value;
    }
    readonly public Vector32 GetSecond()
    {
        return _second;
    }

    public void SetSecond(Vector32 value)
    {
        _second = value;
    }

    public override int GetHashCode()
    {
        // Example: row 2, column 3 gives (391 + 2) * 23 = 9039, plus 3 = 9042, because an int
        // hashes to its own value.
        int hash = 391;
        hash = (hash + Row.GetHashCode()) * 23;
        hash = hash + Column.GetHashCode();

        return hash;
    }

    public bool Equals(GridCell other)
    {
        if (Row != other.Row)
            return false;

        if (Column != other.Column)
            return false;

        return true;
    }
}
