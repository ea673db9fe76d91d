
/// <summary>
/// Base visitor whose handlers for boxes, points, slice layer data and ray–triangle tests return
/// false until overridden. Clone delegates to an overridable member-wise shallow copy.
/// </summary>
public class VisitableNode
{
    public virtual bool Visit(AxisAlignedBox box)
    {
        return false;
    }

    public virtual bool Visit(Vector32 point)
    {
        return false;
    }

    public virtual bool Visit(ref Vector32 point)
    {
        return false;
    }

    public virtual bool Dispatch(SliceLayerData layerData)
    {
        return false;
    }

    public virtual bool Dispatch(RayTriangle rayTriangle)
    {
        return false;
    }

    public VisitableNode Clone()
    {
        return CloneCore();
    }

    protected virtual VisitableNode CloneCore()
    {
        return (VisitableNode)MemberwiseClone();
    }
}
