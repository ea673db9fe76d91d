/*
 * Numeric setting with the same fields, JSON names and plain pass-through properties as
 * NumericParameter6: current and default values, min and max, alarm limits, step, decimal places,
 * tooltip, display name, unit, and visible and enabled flags.
 */
using System.Text.Json.Serialization;

internal sealed class NumericSetting7
{
    private string _itemType;
    private double _currentValue;
    private double _defaultValue;
    private double _maxValue;
    private double _minValue;
    private double _maxAlarmValue;
    private double _minAlarmValue;
    private double _stepValue;
    private int _decimalPlaces;
    private string _tooltip;
    private string _showName;
    private string _unit;
    private bool _visible;
    private bool _enable;

    /// <summary>
    /// The JsonPropertyName attributes map ItemType to "type" and Unit to "unit", and the other
    /// properties serialize under their own lowercase names unless a naming policy applies.
    /// </summary>
    [JsonPropertyName("type")]
    public string ItemType
    {
        get { return this._itemType; }
        set
        {
            _itemType = value;
        }
    }

    /// <summary>
    /// Setting currentvalue does not compare it with minvalue, maxvalue or the alarm limits, and
    /// does not round it to stepvalue or to the decimal places.
    /// </summary>
    public double currentvalue
    {
        get { return this._currentValue; }
        set
        {
            _currentValue = value;
        }
    }

    public double defaultvalue
    {
        get { return this._defaultValue; }
        set
        {
            _defaultValue = value;
        }
    }

    public double maxvalue
    {
        get { return this._maxValue; }
        set
        {
            _maxValue = value;
        }
    }

    public double minvalue
    {
        get { return this._minValue; }
        set
        {
            _minValue = value;
        }
    }

    public double maxalarmvalue
    {
        get { return this._maxAlarmValue; }
        set
        {
            _maxAlarmValue = value;
        }
    }

    public double minalarmvalue
    {
        get { return this._minAlarmValue; }
        set
        {
            _minAlarmValue = value;
        }
    }

    public double stepvalue
    {
        get { return this._stepValue; }
        set
        {
            _stepValue = value;
        }
    }

    public int @decimal
    {
        get { return this._decimalPlaces; }
        set
        {
            _decimalPlaces = value;
        }
    }

    public string tooltip
    {
        get { return this._tooltip; }
        set
        {
            _tooltip = value;
        }
    }

    public string showname
    {
        get { return this._showName; }
        set
        {
            _showName = value;
        }
    }

    [JsonPropertyName("unit")]
    public string Unit
    {
        get { return this._unit; }
        set
        {
            _unit = value;
        }
    }

    /// <summary>
    /// Both flags start as false and stay false if the JSON leaves them out.
    /// </summary>
    public bool visible
    {
        get { return this._visible; }
        set
        {
            _visible = value;
        }
    }

    public bool enable
    {
        get { return this._enable; }
        set
        {
            _enable = value;
        }
    }
}
