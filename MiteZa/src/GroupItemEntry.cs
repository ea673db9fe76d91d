/*
 * Adds its group to the model's support children when it begins or completes and removes the group
 * when it advances. When the model has no supportModel, all three steps do nothing, and the status
 * text ends with the model name.
 */
using MiteZa.objects;

internal sealed class GroupItemEntry : Timestamp, IProgressReporter
{
    private StlModel model;

    private Part2 group;

    public GroupItemEntry(StlModel initialModel, Part2 initialGroup)
    {
        SetObject(initialModel);
        SetGroup(initialGroup);
    }

    public StlModel GetObject()
    {
        return model;
    }

    public void SetObject(StlModel value)
    {
        model = value;
    }

    public Part2 GetGroup()
    {
        return group;
    }

    public void SetGroup(Part2 value)
    {
        group = value;
    }

    public void Begin()
    {
        if (GetObject().supportModel != null)
            GetObject().supportModel.GetChildren().Add(GetGroup());
    }

    public void Advance()
    {
        if (GetObject().supportModel != null)
            GetObject().supportModel.GetChildren().Remove(GetGroup());
    }

    public void Complete()
    {
        Begin();
    }

    public string GetStatusText()
    {
        return StringPool.GetString(313784187) + GetObject().Name;
    }
}
