/*
 * Compares 3D points by snapping each coordinate to an integer grid of 1/10000 units. This makes
 * it usable as a comparer for dictionaries and sets.
 */
using System;
using System.Collections.Generic;
using MiteZa.objects;

internal sealed class ToleranceComparer : IEqualityComparer<Point3D>
{
    private double tolerance = 9.999999747378752E-05;

    private double scale = 10000.0;

    public ToleranceComparer(double tolerance = 9.999999747378752E-05)
    {
        this.tolerance = tolerance;
    }

    public bool Equals(Point3D first, Point3D second)
    {
        IntTriple vec1int = Quantize(first);
        IntTriple vec1int2 = Quantize(second);
        if (vec1int.First == vec1int2.First && vec1int.Second == vec1int2.Second)
        {
            return vec1int.Third == vec1int2.Third;
        }

        return false;
    }

    /// <summary>
    /// Hashing the same snapped triple that Equals compares keeps equal points in the same bucket.
    /// </summary>
    public int GetHashCode(Point3D point)
    {
        IntTriple vec1int = Quantize(point);
        return vec1int.First.GetHashCode() ^ vec1int.Second.GetHashCode() ^ vec1int.Third.GetHashCode();
    }

    /// <summary>
    /// Example: X = 0.12345 scales to 1234.5 and rounds away from zero to 1235, and -0.00005
    /// becomes -1. Points on either side of a cell boundary, such as 0.00004 and 0.00006, snap to 0
    /// and 1 and compare unequal.
    /// </summary>
    public IntTriple Quantize(Point3D point)
    {
        int first = (int)Math.Round(point.X * scale, MidpointRounding.AwayFromZero);
        int second = (int)Math.Round(point.Y * scale, MidpointRounding.AwayFromZero);
        int third = (int)Math.Round(point.Z * scale, MidpointRounding.AwayFromZero);
        IntTriple result = new IntTriple(first, second, third);
        return result;
    }
}
