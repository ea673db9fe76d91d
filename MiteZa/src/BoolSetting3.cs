/*
 * Describes one on/off setting: its current and default state, tooltip, display name, and
 * visibility and enabled flags, held as plain properties.
 */
using System;

//-----------------------------------------------------------------------------------------------------
// Class BoolSetting3
//-----------------------------------------------------------------------------------------------------
internal sealed class BoolSetting3
{
    public string Type { get; set; }
    /// <summary>
    /// The live state; defaultvalue keeps the starting state.
    /// </summary>
    public bool currentvalue { get; set; }
    public bool defaultvalue { get; set; }
    public string tooltip { get; set; }
    public string showname { get; set; }
    public bool visible { get; set; }
    public bool enable { get; set; }
}
