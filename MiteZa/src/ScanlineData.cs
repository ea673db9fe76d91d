using System.Collections.Generic;

/// <summary>
/// One column of inkjet support drop positions at x = X: the y positions YPositions from the start y
/// in steps of width (one step past the end, as SupportLine does in x), and per position and layer
/// the support depth marks SupportDepths and the object-contact counters ObjectCounts.
/// </summary>
internal sealed class ScanlineData
{
    /// <summary>X of the column.</summary>
    public double X;
    /// <summary>Y positions of the drops.</summary>
    public List<double> YPositions;
    /// <summary>Per position and layer: number of object outlines the position lies in.</summary>
    public byte[,] ObjectCounts;
    /// <summary>Per position and layer: support mark / depth in the support run.</summary>
    public byte[,] SupportDepths;

    public ScanlineData(double x, double y, double endY, double width, int layerCount)
    {
        X = x;
        YPositions = new List<double>();
        for (double position = y; position < endY + width; position += width)
        {
            YPositions.Add(position);
        }
        ObjectCounts = new byte[YPositions.Count, layerCount];
        SupportDepths = new byte[YPositions.Count, layerCount];
    }
}
