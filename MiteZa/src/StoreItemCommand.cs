/// <summary>
/// Wraps one StlModel. Begin and Complete remove it from PrintSession.Models, and Advance adds it
/// back; each of them also turns on the slicer's dimension display if it is off. GetStatusText
/// appends the model's name to a pooled prefix.
/// </summary>
internal sealed class StoreItemCommand : Timestamp, IProgressReporter
{
private StlModel item;

public StoreItemCommand(StlModel s)
=> SetItem(s);

public StlModel GetItem()
=> item;

public void SetItem(StlModel value)
=> item = value;

public void Begin()
{
PrintSession.Models.Remove(GetItem());

if (!PrintSession.GetSlicer().GetShowDimensions())
PrintSession.GetSlicer().SetShowDimensions(true);
}

public void Advance()
{
PrintSession.Models.Add(GetItem());

if (!PrintSession.GetSlicer().GetShowDimensions())
PrintSession.GetSlicer().SetShowDimensions(true);
}

public void Complete() => Begin();

public string GetStatusText()
=> StringPool.GetString(313783471) + GetItem().Name;
}
