/*
 * Ties one support point to one model. `Begin` adds the point to the model's support list,
 * `Advance` removes it, and `Complete` adds it again. Each step does nothing when the model has no
 * support model. The status text combines a pooled prefix with the model's name.
 */
using MiteZa.objects;

internal sealed class StlSourceItem : Timestamp, IProgressReporter
{
    private StlModel _stl;
    private SupportPoint _item;

    public StlSourceItem(StlModel data, SupportPoint item)
    {
        SetStlObject(data);
        SetItem(item);
    }

    public StlModel GetStlObject()
    {
        return _stl;
    }

    public void SetStlObject(StlModel data)
    {
        _stl = data;
    }

    public SupportPoint GetItem()
    {
        return _item;
    }

    public void SetItem(SupportPoint value)
    {
        _item = value;
    }

    public void Begin()
    {
        if (GetStlObject().supportModel != null)
        {
            GetStlObject().supportModel.GetSupportPoints().Add(GetItem());
        }
    }

    public void Advance()
    {
        if (GetStlObject().supportModel != null)
        {
            GetStlObject().supportModel.GetSupportPoints().Remove(GetItem());
        }
    }

    /// <summary>
    /// Repeating `Begin` adds the point again; a second call without an `Advance` in between adds
    /// it twice.
    /// </summary>
    public void Complete()
    {
        Begin();
    }

    public string GetStatusText()
    {
        return StringPool.GetString(313783331) + GetStlObject().Name;
    }
}
