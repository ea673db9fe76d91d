// params are type,currentvalue,min,max,step

internal sealed class ParameterDescriptor15
{
    /// <summary>
    /// These are plain backing fields. No setter validates or links them, so currentvalue is never
    /// clamped to minvalue..maxvalue, and nothing checks that min is below max or that stepvalue is
    /// non-zero.
    /// </summary>
    private string _kind;
    private double _currentValue;
    private double _defaultValue;
    private double _maxValue;
    private double _minValue;
    /// <summary>
    /// The alarm limits are stored separately from min and max, and nothing here compares the two
    /// pairs.
    /// </summary>
    private double _maxAlarmValue;
    private double _minAlarmValue;
    private double _stepValue;
    private int _decimals;
    /// <summary>
    /// The string fields start as null until they are assigned.
    /// </summary>
    private string _tooltip;
    private string _showName;
    private string _unit;
    /// <summary>
    /// Both flags default to false, so a new descriptor is hidden and disabled until they are set.
    /// </summary>
    private bool _visible;
    private bool _enable;

    public string Kind
    {
        get
        {
            return _kind;
        }
        set
        {
            _kind = value;
        }
    }
    public double currentvalue
    {
        get
        {
            return _currentValue;
        }
        set
        {
            _currentValue = value;
        }
    }
    /// <summary>
    /// defaultvalue is independent of currentvalue; setting one never changes the other.
    /// </summary>
    public double defaultvalue
    {
        get
        {
            return _defaultValue;
        }
        set
        {
            _defaultValue = value;
        }
    }
    public double maxvalue
    {
        get
        {
            return _maxValue;
        }
        set
        {
            _maxValue = value;
        }
    }
    public double minvalue
    {
        get
        {
            return _minValue;
        }
        set
        {
            _minValue = value;
        }
    }
    public double maxalarmvalue
    {
        get
        {
            return _maxAlarmValue;
        }
        set
        {
            _maxAlarmValue = value;
        }
    }
    public double minalarmvalue
    {
        get
        {
            return _minAlarmValue;
        }
        set
        {
            _minAlarmValue = value;
        }
    }

    public double stepvalue
    {
        get
        {
            return _stepValue;
        }
        set
        {
            _stepValue = value;
        }
    }

    /// <summary>
    /// The @ lets the C# keyword decimal serve as a property name. The value is an int, not the
    /// decimal type.
    /// </summary>
    public int @decimal
    {
        get
        {
            return _decimals;
        }
        set
        {
            _decimals = value;
        }
    }

    public string tooltip
    {
        get
        {
            return _tooltip;
        }
        set
        {
            _tooltip = value;
        }
    }
    public string showname
    {
        get
        {
            return _showName;
        }
        set
        {
            _showName = value;
        }
    }
    public string Unit
    {
        get
        {
            return _unit;
        }
        set
        {
            _unit = value;
        }
    }
    public bool visible
    {
        get
        {
            return _visible;
        }
        set
        {
            _visible = value;
        }
    }
    public bool enable
    {
        get
        {
            return _enable;
        }
        set
        {
            _enable = value;
        }
    }
}
