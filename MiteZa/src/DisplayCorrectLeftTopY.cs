/*
 * Holds the descriptive data for one adjustable numeric setting: current and default values,
 * limits, alarm limits, step, decimal count, tooltip, display name, unit, and visible and enable
 * flags. It is a plain bag of auto-style properties with no logic between them.
 */
using System;

internal sealed class DisplayCorrectLeftTopY
{
    private string _type;
    private double _currentvalue;
    private double _defaultvalue;
    private double _maxvalue;
    private double _minvalue;
    private double _maxalarmvalue;
    private double _minalarmvalue;
    private double _stepvalue;
    private int _decimal;
    private string _tooltip;
    private string _showname;
    private string _unit;
    private bool _visible;
    private bool _enable;
    public string Type { get => _type; set => _type = value; }
    /// <summary>
    /// Nothing checks this against minvalue, maxvalue or the alarm limits; any double is stored as
    /// given, and enforcing ranges is left to callers.
    /// </summary>
    public double currentvalue { get => _currentvalue; set => _currentvalue = value; }
    public double defaultvalue { get => _defaultvalue; set => _defaultvalue = value; }
    public double maxvalue { get => _maxvalue; set => _maxvalue = value; }
    public double minvalue { get => _minvalue; set => _minvalue = value; }
    public double maxalarmvalue { get => _maxalarmvalue; set => _maxalarmvalue = value; }
    public double minalarmvalue { get => _minalarmvalue; set => _minalarmvalue = value; }
    public double stepvalue { get => _stepvalue; set => _stepvalue = value; }
    /// <summary>
    /// The @ prefix is needed because decimal is a C# keyword; callers still refer to the member as
    /// decimal.
    /// </summary>
    public int @decimal { get => _decimal; set => _decimal = value; }
    public string tooltip { get => _tooltip; set => _tooltip = value; }
    public string showname { get => _showname; set => _showname = value; }
    public string Unit { get => _unit; set => _unit = value; }
    public bool visible { get => _visible; set => _visible = value; }
    public bool enable { get => _enable; set => _enable=value; }
}
