/*
 * Property bag for one boolean setting: its type name, current and default values, tooltip,
 * display name, visibility and enabled state.
 */
using System;

internal sealed class SettingDescriptor
{
    public string ValueType { get; set; }
    public bool currentvalue { get; set; }
    public bool defaultvalue { get; set; }
    public string tooltip { get; set; }
    public string showname { get; set; }
    public bool visible { get; set; }
    public bool enable { get; set; }
}
