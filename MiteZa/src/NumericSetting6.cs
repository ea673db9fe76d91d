/*
 * Holds the same members as NumericParameter5, with the same names and types, but as a separate
 * class. An instance of one cannot be passed where the other is expected, so values must be copied
 * member by member. Each property is a plain get and set over its own field, with no range, step
 * or alarm checks.
 */
using System;

internal sealed class NumericSetting6
{
    /// <summary>
    /// Unset fields keep their defaults, which are null strings, zero numbers and false flags, so a
    /// new instance reports visible and enable as false.
    /// </summary>
    private string _type;
    private double _currentValue;
    private double _defaultValue;
    private double _maxValue;
    private double _minValue;
    private double _maxAlarmValue;
    private double _minAlarmValue;
    private double _stepValue;
    private int _decimalPlaces;
    private string _toolTip;
    private string _showName;
    private string _unit;
    private bool _visible;
    private bool _enable;

    public string Type
    {
        get
        {
            return _type;
        }

        set
        {
            _type = value;
        }
    }

    /// <summary>
    /// The setter stores the value as given, without clamping it to minvalue or maxvalue or
    /// rounding it to the step or the decimal count.
    /// </summary>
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
    /// The verbatim @ lets the keyword decimal serve as a property name; the property is an int and
    /// is not tied to the decimal type.
    /// </summary>
    public int @decimal
    {
        get
        {
            return _decimalPlaces;
        }

        set
        {
            _decimalPlaces = value;
        }
    }

    public string tooltip
    {
        get
        {
            return _toolTip;
        }

        set
        {
            _toolTip = value;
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
