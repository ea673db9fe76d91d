/// <summary>
/// Named view whose text is read with GetText and replaced with SetText.
/// </summary>
public interface IEditorView : INamedObject
{
    string GetText();
    void SetText(string value);
}
