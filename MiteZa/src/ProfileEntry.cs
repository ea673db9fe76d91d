/// <summary>
/// Holder of two public string fields, PluginPath and Compiled; both start as null.
/// </summary>
internal sealed class ProfileEntry
{
    public string PluginPath;
    public string Compiled;
}
