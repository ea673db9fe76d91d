/*
 * Wraps an StlModel and switches its Name between two labels. Begin and Complete write
 * ActiveLabel, and Advance writes InactiveLabel. The constructor stores the labels without
 * touching the name, so the model keeps its own name until the first call. GetStatusText appends a
 * pooled suffix to the current name.
 */
using MiteZa;
using MiteZa.objects;

internal sealed class LabeledModel : Timestamp, IProgressReporter
{
    private StlModel model;
    public string ActiveLabel = string.Empty;

    public string InactiveLabel = string.Empty;

    public LabeledModel(StlModel stlModel, string inactiveLabel, string activeLabel)
    {
        SetModel(stlModel);
        ActiveLabel = activeLabel;
        InactiveLabel = inactiveLabel;
    }

    public StlModel GetModel()
    {
        return model;
    }

    public void SetModel(StlModel stlModel)
    {
        model = stlModel;
    }

    public void Begin()
    {
        GetModel().Name = ActiveLabel;
    }

    public void Advance()
    {
        GetModel().Name = InactiveLabel;
    }

    public void Complete()
    {
        Begin();
    }

    public string GetStatusText()
    {
        return GetModel().Name + StringPool.GetString(313783600);
    }
}
