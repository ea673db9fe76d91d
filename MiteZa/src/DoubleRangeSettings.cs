/// <summary>
/// Holds the description of one double-valued setting: a type label, current, default, min and max
/// values, alarm bounds, a step, an integer decimal, a tooltip, a display name, a unit, and visible
/// and enable flags. Each property is a plain get/set over its own backing field, so callers must
/// keep the values consistent themselves.
/// </summary>
internal sealed class DoubleRangeSettings
{
    private string _type;

    public string type
    {
        get => this._type;
        set => this._type = value;
    }

    private double _currentValue;

    /// <summary>
    /// Setters store values as given; nothing here clamps currentvalue into minvalue..maxvalue or
    /// checks that minvalue is below maxvalue.
    /// </summary>
    public double currentvalue
    {
        get => this._currentValue;
        set => this._currentValue = value;
    }

    private double _defaultValue;

    public double defaultvalue
    {
        get => this._defaultValue;
        set => this._defaultValue = value;
    }

    private double _maxValue;

    public double maxvalue
    {
        get => this._maxValue;
        set => this._maxValue = value;
    }

    private double _minValue;

    public double minvalue
    {
        get => this._minValue;
        set => this._minValue = value;
    }

    private double _maxAlarmValue;

    public double maxalarmvalue
    {
        get => this._maxAlarmValue;
        set => this._maxAlarmValue = value;
    }

    private double _minAlarmValue;

    public double minalarmvalue
    {
        get => this._minAlarmValue;
        set => this._minAlarmValue = value;
    }

    private double _stepValue;

    public double stepvalue
    {
        get => this._stepValue;
        set => this._stepValue = value;
    }

    private int _decimal;

    /// <summary>
    /// The @ prefix is needed because decimal is a C# keyword; the int is stored as given, with no
    /// range check.
    /// </summary>
    public int @decimal
    {
        get => this._decimal;
        set => this._decimal = value;
    }

    private string _tooltip;

    public string tooltip
    {
        get => this._tooltip;
        set => this._tooltip = value;
    }

    private string _showName;

    public string showname
    {
        get => this._showName;
        set => this._showName = value;
    }

    private string _unit;

    public string unit
    {
        get => this._unit;
        set => this._unit = value;
    }

    private bool _visible;

    /// <summary>
    /// With no initializers, a new instance has visible and enable false, every double 0 and every
    /// string null.
    /// </summary>
    public bool visible
    {
        get => this._visible;
        set => this._visible = value;
    }

    private bool _enable;

    public bool enable
    {
        get => this._enable;
        set => this._enable = value;
    }
}
