using System;
using System.Runtime.InteropServices;

/// <summary>
/// 3x3 float matrix in OpenTK Matrix3 layout (three rows in sequence, 36 bytes), row vectors.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential)]
public struct Category2 : IEquatable<Category2>
{
    public Vector32 Row0;

    public Vector32 Row1;

    public Vector32 Row2;

    public Category2(Vector32 row0, Vector32 row1, Vector32 row2)
    {
        Row0 = row0;
        Row1 = row1;
        Row2 = row2;
    }

    /// <summary>Upper-left 3x3 block of the 4x4 matrix (OpenTK Matrix3(Matrix4)).</summary>
    public Category2(Matrix42 matrix)
    {
        // Keeps X, Y and Z of the first three rows. The fourth row and every W are dropped.
        Row0 = matrix.Row0.GetXyz();
        Row1 = matrix.Row1.GetXyz();
        Row2 = matrix.Row2.GetXyz();
    }

    public Category2(ref Matrix42 matrix)
        : this(matrix)
    {
    }

    public static readonly Category2 Identity = new Category2(Vector32.UnitX, Vector32.UnitY, Vector32.UnitZ);

    public Vector32 AxisX => Row0;

    public Vector32 AxisY => Row1;

    public Vector32 AxisZ => Row2;

    /// <summary>Element at (row, column), both 0-2.</summary>
    public float this[int rowIndex, int columnIndex]
    {
        get
        {
            // Only the row is checked here. The column index goes to the Vector32 indexer.
            switch (rowIndex)
            {
                case 0: return Row0[columnIndex];
                case 1: return Row1[columnIndex];
                case 2: return Row2[columnIndex];
                default: throw new IndexOutOfRangeException("You tried to access this matrix at: (" + rowIndex + ", " + columnIndex + ")");
            }
        }
        set
        {
            switch (rowIndex)
            {
                // Row0 is a field, so the element is written into this matrix and not into a copy
                // of the row.
                case 0: Row0[columnIndex] = value; break;
                case 1: Row1[columnIndex] = value; break;
                case 2: Row2[columnIndex] = value; break;
                default: throw new IndexOutOfRangeException("You tried to set this matrix at: (" + rowIndex + ", " + columnIndex + ")");
            }
        }
    }

    /// <summary>
    /// Sum of the diagonal; Identity gives 3.
    /// </summary>
    public float GetTrace() => Row0.X + Row1.Y + Row2.Z;

    public float M11() => Row0.X;
    public float M12() => Row0.Y;
    public float M13() => Row0.Z;
    public float M21() => Row1.X;
    public float M22() => Row1.Y;
    public float M23() => Row1.Z;
    public float M31() => Row2.X;
    public float M32() => Row2.Y;
    public float M33() => Row2.Z;

    /// <summary>
    /// Built through the 4x4 quaternion matrix, keeping its upper-left 3x3 block.
    /// </summary>
    public static Category2 CreateFromQuaternion(Quaternion2 q) => new Category2(Matrix42.CreateFromQuaternion(q));

    public static bool operator ==(Category2 left, Category2 right) => left.Row0 == right.Row0 && left.Row1 == right.Row1 && left.Row2 == right.Row2;

    public static bool operator !=(Category2 left, Category2 right) => !(left == right);

    public bool Equals(Category2 other) => this == other;

    public override bool Equals(object obj) => obj is Category2 other && this == other;

    /// <summary>
    /// XOR ignores row order. Swapping two rows keeps the hash, and two equal rows cancel each
    /// other out.
    /// </summary>
    public override int GetHashCode() => Row0.GetHashCode() ^ Row1.GetHashCode() ^ Row2.GetHashCode();

    public override string ToString()
    {
        return string.Format("{0}\n{1}\n{2}", Row0, Row1, Row2);
    }
}
