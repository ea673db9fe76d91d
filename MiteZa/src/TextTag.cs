/// <summary>
/// Connection item that stores one text label taken from its constructor argument.
/// </summary>
internal sealed class TextTag : ConnectionBase
{
    public string Label;

    public TextTag(string errormsg)
    {
        this.Label = errormsg;
    }
}
