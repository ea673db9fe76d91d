/// <summary>
/// A bindable licence file path that defaults to the app data folder followed by a pooled suffix.
/// </summary>
internal sealed class LicensePathSetting : PropertyAttributeBase
{
private string licensePath = string.Concat(AppBootstrap.GetAppDataFolder(), StringPool.GetString(313758347));

[PropertyTextBinder("Path", null)]
public string LicensePath
{
get => licensePath;
set => licensePath = value;
}
}
