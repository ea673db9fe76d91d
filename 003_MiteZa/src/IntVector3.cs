global using IntVector32 = IntVector3;

/// <summary>
/// Conversion of a float position to whole grid/pixel coordinates (IntVector3 is also written
/// IntVector32).
/// </summary>
partial struct IntVector3
{
    /// <summary>Each component truncated toward zero.</summary>
    public IntVector3(Vector32 v)
    {
        X = (int)v.X;
        Y = (int)v.Y;
        Z = (int)v.Z;
    }
}
