/// <summary>
/// Holds one mutable set of numeric settings (current, default, limit, alarm-limit and step values)
/// plus display text, a unit and visibility and enable flags, each property reading or writing only
/// its own backing field.
/// </summary>
internal sealed class GridWidth
{
    string type;
    double _currentvalue;
    double _defaultvalue;
    double _maxvalue;
    double _minvalue;
    double _maxalarmvalue;
    double _minalarmvalue;
    double _stepvalue;
    int decimalv;
    string _tooltip;
    string _showname;
    string unit;
    bool _visible;
    bool _enable;

    public string DataType { get => type; set => type = value; }
    /// <summary>
    /// Setters store values unchecked, so callers must keep current, alarm and step values
    /// consistent with minvalue and maxvalue.
    /// </summary>
    public double currentvalue { get => _currentvalue; set => _currentvalue = value; }
    public double defaultvalue { get => _defaultvalue; set => _defaultvalue = value; }
    public double maxvalue { get => _maxvalue; set => _maxvalue = value; }
    public double minvalue { get => _minvalue; set => _minvalue = value; }
    public double maxalarmvalue { get => _maxalarmvalue; set => _maxalarmvalue = value; }
    public double minalarmvalue { get => _minalarmvalue; set => _minalarmvalue = value; }
    public double stepvalue { get => _stepvalue; set => _stepvalue = value; }
    /// <summary>
    /// The @ prefix lets the keyword decimal serve as a property name; its type is int.
    /// </summary>
    public int @decimal { get => decimalv; set => decimalv = value; }
    public string tooltip { get => _tooltip; set => _tooltip = value; }
    public string showname { get => _showname; set => _showname = value; }
    public string Unit { get => unit; set => unit = value; }
    public bool visible { get => _visible; set => _visible = value; }
    public bool enable { get => _enable; set => _enable = value; }
}
