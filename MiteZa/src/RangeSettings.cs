/*
 * Holds the same set of properties as AlarmRangeSettings for one numeric setting: value, default,
 * range, alarm limits, step, decimal places, text, unit, and visibility and enabled flags. Nothing
 * in the class ties the fields together, so min, max and current are stored exactly as set.
 */
using System;

//-----------------------------------------------------------------------------------------------------
// Class RangeSettings
//-----------------------------------------------------------------------------------------------------
internal sealed class RangeSettings
{
    public string Type { get; set; }
    public double currentvalue { get; set; }
    public double defaultvalue { get; set; }
    public double maxvalue { get; set; }
    public double minvalue { get; set; }
    /// <summary>
    /// Alarm limits are stored separately from minvalue and maxvalue.
    /// </summary>
    public double maxalarmvalue { get; set; }
    public double minalarmvalue { get; set; }
    public double stepvalue { get; set; }
    public int @decimal { get; set; }
    public string tooltip { get; set; }
    public string showname { get; set; }
    public string Unit { get; set; }
    public bool visible { get; set; }
    public bool enable { get; set; }
}
