/*
 * Holds one numeric setting as plain settable properties: its current and default values, allowed
 * and alarm ranges, step, decimals, display text, unit and visibility and enable flags.
 */
using System;
using System.Text.Json;
using System.Windows.Forms;
using MiteZa.fsettings;
using BrightIdeasSoftware;
using MiteZa;

internal sealed class NumericParameter9
{
    public string ValueType { get; set; }
    public double currentvalue { get; set; }
    public double defaultvalue { get; set; }
    public double maxvalue { get; set; }
    public double minvalue { get; set; }
    public double maxalarmvalue { get; set; }
    public double minalarmvalue { get; set; }
    public double stepvalue { get; set; }
    /// <summary>
    /// The @ lets the keyword decimal serve as the property name.
    /// </summary>
    public int @decimal { get; set; }
    public string tooltip { get; set; }
    public string showname { get; set; }
    public string Unit { get; set; }
    public bool visible { get; set; }
    public bool enable { get; set; }
}
