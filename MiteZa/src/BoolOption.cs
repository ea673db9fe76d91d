/*
 * Holds one boolean option: its current and default values, a tooltip, a display name, and
 * visibility and enabled flags.
 */
using System;

internal sealed class BoolOption
{
    public string OptionType { get; set; }
    public Boolean currentvalue { get; set; }
    public Boolean defaultvalue { get; set; }
    public string tooltip { get; set; }
    public string showname { get; set; }
    public Boolean visible { get; set; }
    public Boolean enable { get; set; }
}
