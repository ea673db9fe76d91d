/// <summary>
/// 隐式曲面偏移
/// </summary>
sealed class OffsetTransform : ImplicitSurface
{
    private ImplicitSurface inner;//原始曲面
    private float offset;//偏移量

    public OffsetTransform(ImplicitSurface source, float distance)
    {
        inner = source;
        offset = distance;
    }

    public override Vector32 GetMin()
    {
        // Bounds shrink inward by offset on each axis, e.g. min (0,0,0) and max (10,10,10) with
        // offset 1 give (1,1,1) to (9,9,9).
        return inner.GetMin() + new Vector32(offset);
    }

    public override Vector32 GetMax()
    {
        return inner.GetMax() - new Vector32(offset);
    }

    public override float Evaluate(ref Vector32 point)
    {
        // Inner value 3 with offset 1 gives 2.
        return inner.Evaluate(ref point) - offset;
    }
}
