/*
 * Combines several implicit surfaces into one. The bounding box is the overlap of the children's
 * boxes: the largest minimum and the smallest maximum on each axis. Evaluate returns the smallest
 * child value at the point.
 */
using System;
using System.Linq;

internal sealed class CompositeBounds : ImplicitSurface
{
    private ImplicitSurface[] surfaces;

    public CompositeBounds(params ImplicitSurface[] boundaries)
    {
        surfaces = boundaries.ToArray();
    }

    /// <summary>
    /// Max over an empty array throws InvalidOperationException. Only Evaluate handles zero
    /// surfaces.
    /// </summary>
    public override Vector32 GetMin()
    {
        return new Vector32
        {
            VectorX = surfaces.Max((ImplicitSurface a) => a.GetMin().VectorX),
            VectorY = surfaces.Max((ImplicitSurface a) => a.GetMin().VectorY),
            Z = surfaces.Max((ImplicitSurface a) => a.GetMin().Z)
        };
    }

    public override Vector32 GetMax()
    {
        return new Vector32
        {
            VectorX = surfaces.Min((ImplicitSurface a) => a.GetMax().VectorX),
            VectorY = surfaces.Min((ImplicitSurface a) => a.GetMax().VectorY),
            Z = surfaces.Min((ImplicitSurface a) => a.GetMax().Z)
        };
    }

    public override float Evaluate(ref Vector32 point)
    {
        int count = surfaces.Length;
        // With no surfaces, float.MaxValue means no surface is near the point.
        if (count == 0)
        {
            return float.MaxValue;
        }
        // The first child seeds the minimum, so the loop starts at index 1.
        float val = surfaces[0].Evaluate(ref point);
        for (int i = 1; i < count; i++)
        {
            val = Math.Min(val, surfaces[i].Evaluate(ref point));
        }
        return val;
    }
}
