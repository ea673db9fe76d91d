/// <summary>
/// Describes one integer setting with the same property names as DoubleValueSettings, except that
/// it has no decimal member and every numeric value is an int. Each property simply reads or writes
/// its own backing field.
/// </summary>
internal sealed class IntValueSettings
{
    private string _type;

    public string type
    {
        get => this._type;
        set => this._type = value;
    }

    private int _currentValue;

    /// <summary>
    /// Values are stored as given: currentvalue is not clamped to minvalue..maxvalue, and the alarm
    /// bounds are not compared with the limits.
    /// </summary>
    public int currentvalue
    {
        get => this._currentValue;
        set => this._currentValue = value;
    }

    private int _defaultValue;

    public int defaultvalue
    {
        get => this._defaultValue;
        set => this._defaultValue = value;
    }

    private int _maxValue;

    public int maxvalue
    {
        get => this._maxValue;
        set => this._maxValue = value;
    }

    private int _minValue;

    public int minvalue
    {
        get => this._minValue;
        set => this._minValue = value;
    }

    private int _maxAlarmValue;

    public int maxalarmvalue
    {
        get => this._maxAlarmValue;
        set => this._maxAlarmValue = value;
    }

    private int _minAlarmValue;

    public int minalarmvalue
    {
        get => this._minAlarmValue;
        set => this._minAlarmValue = value;
    }

    private int _stepValue;

    /// <summary>
    /// stepvalue may be set to 0 or a negative number; no setter rejects it.
    /// </summary>
    public int stepvalue
    {
        get => this._stepValue;
        set => this._stepValue = value;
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
    /// A new instance starts with visible and enable false, all ints 0 and all strings null, since
    /// no field has an initializer.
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
