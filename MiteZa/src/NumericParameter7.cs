/*
 * Holds the settings of one numeric parameter: current and default value, hard and alarm bounds,
 * step, decimal count, display texts, and visible and enabled flags. Every property only stores
 * and returns its field. Nothing checks that the current value lies within the bounds, that the
 * minimum is below the maximum, or that the step is positive, so callers must keep those rules
 * themselves.
 */
using System;
using System.Runtime.CompilerServices;
using MiteZa.fsettings.public_objects;

internal sealed class NumericParameter7 {
    /// <summary>
    /// Free text; nothing here limits which values it may hold.
    /// </summary>
    private string _valueType;
    private double _currentValue;
    private double _defaultValue;
    private double _maxValue;
    private double _minValue;
    /// <summary>
    /// The alarm bounds are stored separately from the hard bounds, and no order between the two
    /// pairs is enforced.
    /// </summary>
    private double _maxAlarmValue;
    private double _minAlarmValue;
    private double _stepValue;
    /// <summary>
    /// Number of decimal places, exposed through the property named decimal.
    /// </summary>
    private int _decimalPlaces;
    private string _toolTip;
    private string _showName;
    private string _unit;
    private bool _visible;
    private bool _enable;

    public string ValueType {
        get {
            return _valueType;
        }
        set {
            _valueType = value;
        }
    }

    public double currentvalue {
        get {
            return _currentValue;
        }
        set {
            _currentValue = value;
        }
    }

    public double defaultvalue {
        get {
            return _defaultValue;
        }
        set {
            _defaultValue = value;
        }
    }

    public double maxvalue {
        get {
            return _maxValue;
        }
        set {
            _maxValue = value;
        }
    }

    public double minvalue {
        get {
            return _minValue;
        }
        set {
            _minValue = value;
        }
    }

    public double maxalarmvalue {
        get {
            return _maxAlarmValue;
        }
        set {
            _maxAlarmValue = value;
        }
    }

    public double minalarmvalue {
        get {
            return _minAlarmValue;
        }
        set {
            _minAlarmValue = value;
        }
    }

    public double stepvalue {
        get {
            return _stepValue;
        }
        set {
            _stepValue = value;
        }
    }

    /// <summary>
    /// The @ prefix lets the C# keyword decimal serve as the member name; callers see it as
    /// decimal.
    /// </summary>
    public int @decimal {
        get {
            return _decimalPlaces;
        }
        set {
            _decimalPlaces = value;
        }
    }

    public string tooltip {
        get {
            return _toolTip;
        }
        set {
            _toolTip = value;
        }
    }

    public string showname {
        get {
            return _showName;
        }
        set {
            _showName = value;
        }
    }

    public string Unit {
        get {
            return _unit;
        }
        set {
            _unit = value;
        }
    }

    public bool visible {
        // A plain flag; changing it raises no event here.
        get {
            return _visible;
        }
        set {
            _visible = value;
        }
    }

    public bool enable {
        get {
            return _enable;
        }
        set {
            _enable = value;
        }
    }
}
