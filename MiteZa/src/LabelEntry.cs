/// <summary>
/// Holder of two public string fields, PluginName and TabInsideSliceSetup; both start as null.
/// </summary>
internal sealed class LabelEntry
{
    public string PluginName;
    public string TabInsideSliceSetup;
}
