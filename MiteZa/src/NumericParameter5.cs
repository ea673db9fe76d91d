/*
 * Holds one numeric value together with its default, allowed range, alarm limits, step, decimal
 * count, display name, tooltip, unit and visible and enabled flags. Each property reads or writes
 * its own private field with no checks. Nothing here keeps minvalue below maxvalue, or
 * currentvalue inside the range or the alarm limits.
 */
using System;

internal sealed class NumericParameter5
{
    /// <summary>
    /// A new instance starts with null strings, zero for every number and false for both flags, so
    /// it is hidden and disabled until visible and enable are set.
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

    /// <summary>
    /// Any step is accepted, including zero or a negative value, and it is never applied to
    /// currentvalue here.
    /// </summary>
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
    /// The @ prefix lets the keyword decimal be used as the property name; the value it holds is an
    /// int, not the decimal type.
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
