using System.Collections.Generic;

/// <summary>
/// One column of inkjet support drop positions at x = gtr: the y positions gts from the start y
/// in steps of width (one step past the end, as SupportLine does in x), and per position and layer
/// the support depth marks gtu and the object-contact counters gtt.
/// </summary>
internal sealed class ScanlineData
{
    /// <summary>X of the column.</summary>
    public double gtr;
    /// <summary>Y positions of the drops.</summary>
    public List<double> gts;
    /// <summary>Per position and layer: number of object outlines the position lies in.</summary>
    public byte[,] gtt;
    /// <summary>Per position and layer: support mark / depth in the support run.</summary>
    public byte[,] gtu;

    public ScanlineData(double x, double y, double endY, double width, int layerCount)
    {
        gtr = x;
        gts = new List<double>();
        for (double position = y; position < endY + width; position += width)
        {
            gts.Add(position);
        }
        gtt = new byte[gts.Count, layerCount];
        gtu = new byte[gts.Count, layerCount];
    }
}
