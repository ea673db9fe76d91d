/// <summary>
/// Describes one numeric parameter for display and editing. It holds a type label, current and
/// default values, hard minimum and maximum limits, a separate pair of alarm thresholds, a step and
/// a decimal count. It also keeps a tooltip, a display name and a unit, plus visible and enabled
/// flags. Every lower-case property reads and writes its backing field directly without checks.
/// Nothing keeps the current or alarm values within the limits, and `decimal` needs the @ prefix
/// because it is a C# keyword.
/// </summary>
internal sealed class ParameterDescriptor12
{
    private string _type;
    private double _currentValue;
    private double _defaultValue;
    private double _maxValue;
    private double _minValue;
    private double _maxAlarmValue;
    private double _minAlarmValue;
    private double _stepValue;
    private int _decimal;
    private string _tooltip;
    private string _showName;
    private string _unit;
    private bool _visible;
    private bool _enable;

    public string type { get { return _type; } set { _type = value; } }
    public double currentvalue { get { return _currentValue; } set { _currentValue = value; } }
    public double defaultvalue { get { return _defaultValue; } set { _defaultValue = value; } }
    public double maxvalue { get { return _maxValue; } set { _maxValue = value; } }
    public double minvalue { get { return _minValue; } set { _minValue = value; } }
    public double maxalarmvalue { get { return _maxAlarmValue; } set { _maxAlarmValue = value; } }
    public double minalarmvalue { get { return _minAlarmValue; } set { _minAlarmValue = value; } }
    public double stepvalue { get { return _stepValue; } set { _stepValue = value; } }
    public int @decimal { get { return _decimal; } set { _decimal = value; } }
    public string tooltip { get { return _tooltip; } set { _tooltip = value; } }
    public string showname { get { return _showName; } set { _showName = value; } }
    public string unit { get { return _unit; } set { _unit = value; } }
    public bool visible { get { return _visible; } set { _visible = value; } }
    public bool enable { get { return _enable; } set { _enable = value; } }
}
