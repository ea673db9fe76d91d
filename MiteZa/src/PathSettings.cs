/// <summary>
/// Holds an editable path setting that starts as the application data folder.
/// </summary>
internal sealed class PathSettings : PropertyAttributeBase
{
    private string path = AppBootstrap.GetAppDataFolder();

    [PropertyTextBinder("Path", null)]
    public string Path
    {
        get
        {
            return path;
        }

        set
        {
            path = value;
        }
    }
}
