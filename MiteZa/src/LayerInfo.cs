using System;

/// <summary>
/// A slab of height Length centered on Center. Start and end lie half a length either side.
/// </summary>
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

    // Names the slicer, the layer planners and the slider read these values by: thickness,
    // slice height (centre), the planner's thickness limit (MinValue) and largest |normal z|
    // (Extra), and the slider's top height and thickness in micrometres.
    public float ozd => Length;
    public float Z => Center;
    public float ozh { get => MinValue; set => MinValue = value; }
    public float ozg { get => Extra; set => Extra = value; }
    public float ozl() => GetEnd();
    public int ozj() => GetMicrometers();

    public LayerInfo(float length, float center, int index)
    {
        Length = length;
        Center = center;
        Index = index;
        MinValue = length;
    }

    public int GetMicrometers()
    {
        return (int)Math.Round((double)(Length * 1000f));
    }

    public float GetStart()
    {
        return Center - 0.5f * Length;
    }

    public float GetEnd()
    {
        return Center + 0.5f * Length;
    }

    public LayerInfo Clone()
    {
        return (LayerInfo)MemberwiseClone();
    }

    /// <summary>
    /// Grows upward and keeps the start. A length of 0.05 at center 0.025 plus 0.05 gives 0.1 at
    /// center 0.05.
    /// </summary>
    public void Extend(LayerInfo other)
    {
        Length += other.Length;
        Center += 0.5f * other.Length;
        MinValue = Math.Min(other.MinValue, MinValue);
    }
}
