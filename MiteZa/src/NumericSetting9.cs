/// <summary>
/// Holds the description of one numeric setting: its current, default, minimum, maximum, alarm and
/// step values, decimal count, display name, tooltip, unit, and visibility and enabled flags. Every
/// property is a plain get/set over its backing field with no range checks, so currentvalue can lie
/// outside minvalue and maxvalue.
/// </summary>
internal sealed class NumericSetting9
{
    string _type;
    public string type { get { return _type; } set { _type = value; } }
    double _currentvalue;
    public double currentvalue { get { return _currentvalue; } set { _currentvalue = value;  } }
    double _defaultvalue;
    public double defaultvalue { get { return _defaultvalue; } set { _defaultvalue = value; } }
    double _maxvalue;
    public double maxvalue { get { return _maxvalue; } set { _maxvalue = value; } }
    double _minvalue;
    public double minvalue { get { return _minvalue; } set { _minvalue = value; } }
    double _maxalarmvalue;
    public double maxalarmvalue { get { return _maxalarmvalue; } set { _maxalarmvalue = value; } }
    double _minalarmvalue;
    public double minalarmvalue { get { return _minalarmvalue; } set { _minalarmvalue = value; } }
    double _stepvalue;
    public double stepvalue { get { return _stepvalue; } set { _stepvalue = value; } }
    int _decimal;
    /// <summary>
    /// The @ prefix lets the C# keyword decimal serve as the property name.
    /// </summary>
    public int @decimal { get { return _decimal; } set { _decimal = value; } }
    string _tooltip;
    public string tooltip { get { return _tooltip; } set { _tooltip = value; } }
    string _showname;
    public string showname { get { return _showname; } set { _showname = value; } }
    string _unit;
    public string unit { get { return _unit; } set { _unit = value; } }
    bool _visible;
    public bool visible { get { return _visible; } set { _visible = value; } }
    bool _enable;
    public bool enable { get { return _enable; } set { _enable = value; } }
}
