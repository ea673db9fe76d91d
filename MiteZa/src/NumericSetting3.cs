/// <summary>
/// Carries the same members as NumericParameter (values, hard and alarm limits, step, decimals,
/// tooltip, display name, unit and flags), each a plain get/set over a private field. It is a
/// separate type with no shared base, so an instance of one cannot stand in for the other.
/// </summary>
internal sealed class NumericSetting3
{
    private string _type;
    private double _currentValue;
    private double _defaultValue;
    private double _maxValue;
    private double _minValue;
    private double _maxAlarmValue;
    private double _minAlarmValue;
    private double _stepValue;
    private int _decimals;
    private string _tooltip;
    private string _showName;
    private string _unit;
    private bool _visible;
    private bool _enable;
    public string DataType { get => this._type; set => this._type = value; }
    /// <summary>
    /// Setting this does not check it against the min, max or alarm limits.
    /// </summary>
    public double currentvalue { get => this._currentValue; set => this._currentValue = value; }
    public double defaultvalue { get => this._defaultValue; set => this._defaultValue = value; }
    public double maxvalue { get => this._maxValue; set => this._maxValue = value; }
    public double minvalue { get => this._minValue; set => this._minValue = value; }
    public double maxalarmvalue { get => this._maxAlarmValue; set => this._maxAlarmValue = value; }
    public double minalarmvalue { get => this._minAlarmValue; set => this._minAlarmValue = value; }
    public double stepvalue { get => this._stepValue; set => this._stepValue = value; }
    /// <summary>
    /// The @ lets the C# keyword decimal serve as the property name.
    /// </summary>
    public int @decimal { get => this._decimals; set => this._decimals = value; }
    public string tooltip { get => this._tooltip; set => this._tooltip = value; }
    public string showname { get => this._showName; set => this._showName = value; }
    public string Unit { get => this._unit; set => this._unit = value; }
    public bool visible { get => this._visible; set => this._visible = value; }
    public bool enable { get => this._enable; set => this._enable = value; }
}
