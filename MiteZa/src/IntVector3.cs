global using IntVector32 = IntVector3;

using System;

/// <summary>
/// Conversion of a float position to whole grid/pixel coordinates (IntVector3 is also written
/// IntVector32).
/// </summary>
partial struct IntVector3
{
    public int this[int index]
    {
        get
        {
            switch (index)
            {
                case 0: return X;
                case 1: return Y;
                case 2: return Z;
                default: throw new IndexOutOfRangeException("You tried to access this vector at index: " + index);
            }
        }
    }

    /// <summary>Each component truncated toward zero.</summary>
    public IntVector3(Vector32 v)
    {
        X = (int)v.X;
        Y = (int)v.Y;
        Z = (int)v.Z;
    }
}
