/*
 * Pairs a model with one of its support points. Begin removes the point from the model's support
 * list, Advance adds it back, and Complete repeats the removal. Each step does nothing when the
 * model has no support model.
 */
using MiteZa.objects;

internal sealed class ModelTreeNode : Timestamp, IProgressReporter
{
    private StlModel model;
    private SupportPoint parent;

    public ModelTreeNode(StlModel a, SupportPoint b)
    {
        SetModel(a);
        SetParent(b);
    }

    public StlModel GetModel()
    {
        return model;
    }

    public void SetModel(StlModel a)
    {
        model = a;
    }

    public SupportPoint GetParent()
    {
        return parent;
    }

    public void SetParent(SupportPoint a)
    {
        parent = a;
    }

    public void Begin()
    {
        if (GetModel().supportModel != null)
        {
            GetModel().supportModel.GetSupportPoints().Remove(GetParent());
        }
    }

    public void Advance()
    {
        if (GetModel().supportModel != null)
        {
            GetModel().supportModel.GetSupportPoints().Add(GetParent());
        }
    }

    public void Complete()
    {
        Begin();
    }

    public string GetStatusText()
    {
        // Status text is a pooled prefix followed by the model name.
        var prefix = StringPool.GetString(313783660);
        return prefix + GetModel().Name;
    }
}
