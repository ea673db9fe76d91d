/// <summary>
/// Settings entry with string type, current value, default value, tooltip and display name, plus
/// visible and enable flags.
/// </summary>
internal sealed class ConfigItem2
{
    public string ItemType { get; set; }
    public string currentvalue { get; set; }
    public string defaultvalue { get; set; }
    public string tooltip { get; set; }
    public string showname { get; set; }
    public bool visible { get; set; }
    public bool enable { get; set; }
}
