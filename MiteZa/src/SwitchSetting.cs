/// <summary>
/// Three plain property bags that describe settings. Each has a type string, current and default
/// values, a tooltip, a display name, and visible and enable flags; the numeric one adds range,
/// alarm limits, step and unit.
/// </summary>
internal sealed class SwitchSetting
{
    public string Type { get; set; }
    public bool currentvalue { get; set; }
    public bool defaultvalue { get; set; }
    public string tooltip { get; set; }
    public string showname { get; set; }
    public bool visible { get; set; }
    public bool enable { get; set; }
}

/// <summary>
/// The setters store any int unchecked, so nothing here keeps currentvalue between minvalue and
/// maxvalue or within the alarm limits.
/// </summary>
internal sealed class NumericSetting5
{
    public string Type { get; set; }
    public int currentvalue { get; set; }
    public int defaultvalue { get; set; }
    public int maxvalue { get; set; }
    public int minvalue { get; set; }
    public int maxalarmvalue { get; set; }
    public int minalarmvalue { get; set; }
    public int stepvalue { get; set; }
    public string tooltip { get; set; }
    public string showname { get; set; }
    public string Unit { get; set; }
    public bool visible { get; set; }
    public bool enable { get; set; }
}

/// <summary>
/// Matches SwitchSetting property for property.
/// </summary>
internal sealed class ToggleSetting3
{
    public string Type { get; set; }
    public bool currentvalue { get; set; }
    public bool defaultvalue { get; set; }
    public string tooltip { get; set; }
    public string showname { get; set; }
    public bool visible { get; set; }
    public bool enable { get; set; }
}
