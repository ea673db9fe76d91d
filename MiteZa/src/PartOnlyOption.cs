/// <summary>
/// Holds a single PartOnly flag edited through a BoolEditor.
/// </summary>
internal sealed class PartOnlyOption : PartSelector
{
    private bool partOnly;
    [BoolEditor("PartOnly", null)]
    public bool PartOnly { get => partOnly; set => partOnly = value; }
}
