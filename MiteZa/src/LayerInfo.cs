/*
 * Describes one slab along the build axis by its length, center and index, and derives its start,
 * end and rounded micrometer length from them; Extend merges a following layer into this one.
 */
using System;

public sealed class LayerInfo
{
    public float Length;
    public float Center;
    public int Index;
    public float Offset;
    public float MinValue;
    public float Extra;
    public float Thickness => Length;
    public float Height => Center;
    public float Z => Center;

    public LayerInfo(float length, float center, int index)
    {
        Length = length;
        Center = center;
        Index = index;
        MinValue = length;
    }

    public int GetMicrometers()
    {
        // For example, 0.05 × 1000 rounds to 50.
        return (int)Math.Round((double)(Length * 1000f));
    }

    public float GetStart()
    {
        // Center 1.0 and length 0.2 give start 0.9 and end 1.1.
        return Center - 0.5f * Length;
    }

    public float GetEnd()
    {
        return Center + 0.5f * Length;
    }

    public LayerInfo Clone()
    {
        // Every field is a value type, so the copy is independent of the original.
        return (LayerInfo)MemberwiseClone();
    }

    public void Extend(LayerInfo other)
    {
        // Length grows by the other layer's length and the center moves by half of it, so the
        // start stays fixed. Length 0.1 at center 0.05, extended by 0.1, becomes length 0.2 at
        // center 0.1, spanning 0 to 0.2.
        Length += other.Length;
        Center += 0.5f * other.Length;
        MinValue = Math.Min(other.MinValue, MinValue);
    }
}
