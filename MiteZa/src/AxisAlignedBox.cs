/*
 * Axis-aligned box used as a geometric test node: it tests points for strict containment,
 * triangles and other boxes for overlap, and rays for where they first cross it. The triangle test
 * projects both shapes onto 13 candidate axes through the two Project overloads and Overlaps, and
 * stops at the first axis that separates them. The box test compares extents axis by axis, and the
 * ray test clips the ray against the three pairs of slab planes. The bounds are public fields read
 * on every call, so changing them moves the box for all later tests.
 */
using System;

public sealed class AxisAlignedBox : VisitableNode
{
    public Vector32 BoxMax;

    public Vector32 BoxMin;

    public AxisAlignedBox(Vector32 min, Vector32 max)
    {
        // Corners are stored as given and not reordered; if any BoxMin component exceeds BoxMax,
        // the point test can never succeed.
        BoxMin = min;
        BoxMax = max;
    }

    /// <summary>
    /// The comparisons are strict, so a point on a face counts as outside: box (0,0,0)-(1,1,1)
    /// rejects (1, 0.5, 0.5).
    /// </summary>
    public override bool Visit(Vector32 point)
    {
        return point.X < BoxMax.X && point.Y < BoxMax.Y && point.Z < BoxMax.Z && point.X > BoxMin.X && point.Y > BoxMin.Y && point.Z > BoxMin.Z;
    }

    /// <summary>
    /// Same strict test as the by-value overload.
    /// </summary>
    public override bool Visit(ref Vector32 point)
    {
        return point.X < BoxMax.X && point.Y < BoxMax.Y && point.Z < BoxMax.Z && point.X > BoxMin.X && point.Y > BoxMin.Y && point.Z > BoxMin.Z;
    }

    /// <summary>
    /// Returns true as soon as one axis separates the triangle from the box, and false when all 13
    /// projections overlap, meaning the shapes intersect.
    /// </summary>
    public override bool Dispatch(SliceLayerData triangle)
    {
        // Supports must hold at least three entries; its first three are taken as the triangle's
        // vertices.
        Vector32 v0 = triangle.Supports[0];
        Vector32 v1 = triangle.Supports[1];
        Vector32 v2 = triangle.Supports[2];
        Vector32 edge0 = v1 - v0;
        Vector32 edge1 = v2 - v1;
        Vector32 edge2 = v0 - v2;
        // The axes are the three box face normals, the triangle normal, and the nine cross
        // products of the box axes with the triangle edges. An edge parallel to a box axis yields
        // a zero axis, which projects both shapes to [0,0] and so never separates them.
        Vector32[] axes = new Vector32[13]
        {
            Vector32.Right,
            Vector32.Front,
            Vector32.Up,
            Vector32.Cross(edge0, edge1),
            Vector32.Cross(Vector32.Right, edge0),
            Vector32.Cross(Vector32.Right, edge1),
            Vector32.Cross(Vector32.Right, edge2),
            Vector32.Cross(Vector32.Front, edge0),
            Vector32.Cross(Vector32.Front, edge1),
            Vector32.Cross(Vector32.Front, edge2),
            Vector32.Cross(Vector32.Up, edge0),
            Vector32.Cross(Vector32.Up, edge1),
            Vector32.Cross(Vector32.Up, edge2)
        };
        for (int i = 0; i < 13; i++)
        {
            if (!Overlaps(this, triangle, axes[i]))
            {
                return true;
            }
        }

        return false;
    }

    private bool Overlaps(AxisAlignedBox box, SliceLayerData triangle, Vector32 axis)
    {
        Interval boxInterval = Project(box, axis);
        Interval triangleInterval = Project(triangle, axis);
        // The intervals are closed, so projections that only touch at an end still count as
        // overlapping.
        return triangleInterval.Min <= boxInterval.Max && boxInterval.Min <= triangleInterval.Max;
    }

    /// <summary>
    /// Takes the min and max of the three vertex dot products; for example, axis Up with vertex
    /// heights 2, 5 and 3 gives [2, 5].
    /// </summary>
    private Interval Project(SliceLayerData triangle, Vector32 axis)
    {
        Interval result = default;
        result.Min = Vector32.Dot(axis, triangle.Supports[0]);
        result.Max = result.Min;
        for (int i = 1; i < 3; i++)
        {
            float num = Vector32.Dot(axis, triangle.Supports[i]);
            result.Min = Math.Min(result.Min, num);
            result.Max = Math.Max(result.Max, num);
        }

        return result;
    }

    private Interval Project(AxisAlignedBox box, Vector32 axis)
    {
        Interval result = default;
        Vector32 min = box.BoxMin;
        Vector32 max = box.BoxMax;
        // The eight corners cover every min/max combination of X, Y and Z, so their dot products
        // bound the box's projection.
        Vector32[] corners = new Vector32[8]
        {
            new Vector32(min.X, max.Y, max.Z),
            new Vector32(min.X, max.Y, min.Z),
            new Vector32(min.X, min.Y, max.Z),
            new Vector32(min.X, min.Y, min.Z),
            new Vector32(max.X, max.Y, max.Z),
            new Vector32(max.X, max.Y, min.Z),
            new Vector32(max.X, min.Y, max.Z),
            new Vector32(max.X, min.Y, min.Z)
        };
        float num = Vector32.Dot(axis, corners[0]);
        result.Min = num;
        result.Max = num;
        for (int i = 1; i < 8; i++)
        {
            float num3 = Vector32.Dot(axis, corners[i]);
            result.Min = ((num3 < result.Min) ? num3 : result.Min);
            result.Max = ((num3 > result.Max) ? num3 : result.Max);
        }

        return result;
    }

    /// <summary>
    /// Uses non-strict comparisons, so boxes that share only a face still overlap, unlike the
    /// strict point test.
    /// </summary>
    public override bool Visit(AxisAlignedBox other)
    {
        if (BoxMax.X < other.BoxMin.X)
        {
            return false;
        }

        if (BoxMin.X > other.BoxMax.X)
        {
            return false;
        }

        if (BoxMax.Y < other.BoxMin.Y)
        {
            return false;
        }

        if (BoxMin.Y > other.BoxMax.Y)
        {
            return false;
        }

        if (BoxMax.Z < other.BoxMin.Z)
        {
            return false;
        }

        if (BoxMin.Z > other.BoxMax.Z)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Slab test: for each axis it finds the multiples of step at which the ray meets the min and
    /// max planes; the entry is the latest near value and the exit the earliest far value. Example:
    /// origin (-2,0.5,0.5), step (1,0,0), box 0..1 gives 2 and 3 on X, while Y and Z divide by zero
    /// to -/+infinity and do not limit the range, so the result is 2.
    /// </summary>
    public float IntersectRay(ValueRange ray)
    {
        float num = (BoxMin.X - ray.origin.X) / ray.step.X;
        float num2 = (BoxMax.X - ray.origin.X) / ray.step.X;
        float num3 = (BoxMin.Y - ray.origin.Y) / ray.step.Y;
        float num4 = (BoxMax.Y - ray.origin.Y) / ray.step.Y;
        float num5 = (BoxMin.Z - ray.origin.Z) / ray.step.Z;
        float num6 = (BoxMax.Z - ray.origin.Z) / ray.step.Z;
        float num7 = Math.Max(Math.Max(Math.Min(num, num2), Math.Min(num3, num4)), Math.Min(num5, num6));
        float num8 = Math.Min(Math.Min(Math.Max(num, num2), Math.Max(num3, num4)), Math.Max(num5, num6));
        // If the exit lies behind the origin, the ray misses and -1 is returned.
        if (num8 < 0f)
        {
            return -1f;
        }

        // If the entry comes after the exit, the slabs never overlap along the ray and it misses.
        if (num7 > num8)
        {
            return -1f;
        }

        // A negative entry means the origin is inside the box, so the exit distance is returned
        // instead.
        if (num7 < 0f)
        {
            return num8;
        }

        return num7;
    }
}
