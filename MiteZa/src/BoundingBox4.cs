/// <summary>
/// Axis-aligned box kept as min and max corners plus their precomputed difference, with a strict
/// overlap test on X and Y.
/// </summary>
internal struct BoundingBox4
{
    public Vector64 Min;

    public Vector64 Max;

    public Vector64 Extent;

    public BoundingBox4(Vector64 min, Vector64 max)
    {
        Min = min;
        Max = max;
        Extent = max - min;
    }

    public bool Overlaps(BoundingBox4 other, int reserved)
    {
        // Each comparison uses >= or <=, so boxes that only touch along an edge count as separate;
        // Z is never compared.
        if (other.Min.X >= Max.X || other.Max.X <= Min.X || other.Max.Y <= Min.Y)
        {
            return false;
        }
        return !(other.Min.Y >= Max.Y);
    }
}
