/// <summary>
/// Plain holder for a numeric setting. It holds current and default values, min and max bounds,
/// separate min and max alarm thresholds, a step, a decimal-place count, a unit, a tooltip, a
/// display name, and visible and enable flags. No member checks that currentvalue or defaultvalue
/// falls inside the bounds or that min is below max. The lower-case property names serve as
/// serialized keys as they stand. ValueSetting2 below has the same members.
/// </summary>
internal sealed class ValueParameter2
{
    private string _type;

    public string type
    {
        get { return _type; }
        set { _type = value; }
    }

    private double _currentValue;

    public double currentvalue
    {
        get { return _currentValue; }
        set { _currentValue = value; }
    }

    private double _defaultValue;

    public double defaultvalue
    {
        get { return _defaultValue; }
        set { _defaultValue = value; }
    }

    private double _maxValue;

    public double maxvalue
    {
        get { return _maxValue; }
        set { _maxValue = value; }
    }

    private double _minValue;

    public double minvalue
    {
        get { return _minValue; }
        set { _minValue = value; }
    }

    /// <summary>
    /// The alarm thresholds are stored apart from minvalue and maxvalue, and nothing relates the
    /// two pairs.
    /// </summary>
    private double _maxAlarmValue;

    public double maxalarmvalue
    {
        get { return _maxAlarmValue; }
        set { _maxAlarmValue = value; }
    }

    private double _minAlarmValue;

    public double minalarmvalue
    {
        get { return _minAlarmValue; }
        set { _minAlarmValue = value; }
    }

    private double _stepValue;

    public double stepvalue
    {
        get { return _stepValue; }
        set { _stepValue = value; }
    }

    private int _decimals;

    /// <summary>
    /// The @ prefix lets the C# keyword decimal be used as the property name, and the member's name
    /// stays "decimal".
    /// </summary>
    public int @decimal
    {
        get { return _decimals; }
        set { _decimals = value; }
    }

    private string _tooltip;

    public string tooltip
    {
        get { return _tooltip; }
        set { _tooltip = value; }
    }

    private string _showName;

    public string showname
    {
        get { return _showName; }
        set { _showName = value; }
    }

    private string _unit;

    public string unit
    {
        get { return _unit; }
        set { _unit = value; }
    }

    private bool _visible;

    public bool visible
    {
        get { return _visible; }
        set { _visible = value; }
    }

    private bool _enable;

    public bool enable
    {
        get { return _enable; }
        set { _enable = value; }
    }
}
