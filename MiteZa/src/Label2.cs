/// <summary>
/// Container item with a title, taking named child objects through AddChild.
/// </summary>
public interface Label2 : IItemContainer, INamedObject
{
    string GetTitle();
    void SetTitle(string value);

    void AddChild(INamedObject child);
}
