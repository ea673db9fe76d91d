/// <summary>
/// Holds one editable text setting, bound under the label "Path", whose default is the application
/// data folder joined with a pooled string.
/// </summary>
sealed class OutputPathSettings : PropertyAttributeBase
{
    private string leftRasterPath = string.Concat(AppBootstrap.GetAppDataFolder(), StringPool.GetString(313758347));
    public OutputPathSettings()
    {
    }

    [PropertyTextBinder("Path", null)]
    public string Path
    {
        get
        {
            return leftRasterPath;
        }
        set
        {
            leftRasterPath = value;
        }
    }
}
