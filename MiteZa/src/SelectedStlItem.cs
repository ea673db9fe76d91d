/*
 * Wraps one StlModel as a progress step that moves it in and out of the session. Begin gives it a
 * unique name, adds it to the models and queues a save and an update. Advance removes it and
 * queues the same two actions. Complete simply repeats Begin.
 */
using MiteZa.objects;

internal sealed class SelectedStlItem : Timestamp, IProgressReporter
{
    private StlModel stlObject;

    public SelectedStlItem(StlModel model)
    {
        SetStlObject(model);
    }

    public StlModel GetStlObject()
    {
        return stlObject;
    }

    public void SetStlObject(StlModel model)
    {
        stlObject = model;
    }

    public void Begin()
    {
        PrintSession.MakeNamesUnique(GetStlObject());
        PrintSession.Models.Add(GetStlObject());
        PrintSession.ActiveDocument.AddPendingSave(GetStlObject());
        PrintSession.ActiveDocument.AddPendingUpdate(GetStlObject());
    }

    public void Advance()
    {
        PrintSession.Models.Remove(GetStlObject());
        PrintSession.ActiveDocument.AddPendingSave(GetStlObject());
        PrintSession.ActiveDocument.AddPendingUpdate(GetStlObject());
    }

    public void Complete()
    {
        // Re-adding goes through Begin, so the model is renamed unique again before it rejoins the
        // list.
        Begin();
    }

    public string GetStatusText()
    {
        return GetStlObject().Name + StringPool.GetString(313783354);
    }
}
