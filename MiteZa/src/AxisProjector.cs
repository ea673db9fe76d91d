/*
 * An implicit surface whose value at a point is the dot product of that point's offset from a
 * fixed origin with a fixed axis vector. Its bounds are the two corners passed to the constructor
 * and are never computed from the axis.
 */
using MiteZa.fsettings;

internal sealed class AxisProjector : ImplicitSurface
{
    private Vector32 origin;
    private Vector32 axis;
    private Vector32 max;
    private Vector32 min;

    public AxisProjector(Vector32 maxCorner, Vector32 minCorner, Vector32 axisOrigin, Vector32 axisDirection)
    {
        origin = axisOrigin;
        axis = axisDirection;
        max = maxCorner;
        min = minCorner;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override Vector32 GetMin()
    {
        return min;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override Vector32 GetMax()
    {
        return max;
    }

    public override float Evaluate(ref Vector32 point)
    {
        Vector32 offset = point - origin;
        // The result grows with the axis length. Example: origin (0,0,0), axis (0,0,2) and point
        // (1,1,3) give offset (1,1,3) and a value of 6. Points on the origin's side of the plane
        // perpendicular to the axis give negative values.
        return Vector32.Dot(ref offset, ref axis);
    }
}
