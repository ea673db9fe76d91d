/// <summary>
/// Connection message carrying a piece of text.
/// </summary>
internal sealed class TextPayload : ConnectionBase
{
    /// <summary>
    /// The text is stored as given, null included.
    /// </summary>
    public string Text;

    public TextPayload(string text)
    {
        Text = text;
    }
}
