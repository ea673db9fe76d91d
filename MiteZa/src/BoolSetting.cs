/*
 * Holds one boolean setting with the same shape as the option type: current and default values,
 * tooltip, display name, visibility and enabled flags.
 */
using System;

internal sealed class BoolSetting
{
    public string SettingType { get; set; }
    public Boolean currentvalue { get; set; }
    public Boolean defaultvalue { get; set; }
    public string tooltip { get; set; }
    public string showname { get; set; }
    public Boolean visible { get; set; }
    public Boolean enable { get; set; }
}
