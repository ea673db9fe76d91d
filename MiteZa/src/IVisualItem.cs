/// <summary>
/// Named item with a caption, an untyped tag object and a Locked flag that can be read and written
/// as a property.
/// </summary>
public interface IVisualItem : INamedObject
{
    string GetCaption();
    void SetCaption(string caption);
    void SetTag2(object tag);
    object GetTag2();
    bool Locked { get; set; }
}
