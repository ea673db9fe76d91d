/*
 * Holds the description of one integer parameter: its type, current, default, minimum and maximum
 * values, alarm limits, step, tooltip, display name, unit, and visible and enabled flags. Each
 * public property only reads or writes a matching private auto-property.
 */
using System;

internal sealed class ParameterDescriptor6 {
    private String _parameterType {get;set;}
    public String ParameterType {
        get {
            var tmp = this;
            return tmp._parameterType;
        }
        set {
            _parameterType = value;
        }
    }

    private int _currentValue { get;set;}
    /// <summary>
    /// Stores any integer it is given; nothing here keeps it between minvalue and maxvalue or
    /// aligns it to stepvalue, so callers have to clamp it themselves.
    /// </summary>
    public int currentvalue {
        get {
            var tmp = this;
            return tmp._currentValue;
        }
        set {
            _currentValue = value;
        }
    }

    private int _defaultValue {get;set;}
    /// <summary>
    /// Kept apart from currentvalue, so a caller can restore the default by copying this value
    /// back.
    /// </summary>
    public int defaultvalue {
        get {
            var tmp = this;
            return tmp._defaultValue;
        }
        set {
            _defaultValue = value;
        }
    }

    private int _maxValue {get;set;}
    public int maxvalue {
        get {
            var tmp = this;
            return tmp._maxValue;
        }
        set {
            _maxValue = value;
        }
    }

    private int _minValue {get;set;}
    public int minvalue {
        get {
            var tmp = this;
            return tmp._minValue;
        }
        set {
            _minValue = value;
        }
    }

    /// <summary>
    /// The alarm limits are independent fields; nothing relates them to minvalue and maxvalue or
    /// checks that the minimum alarm is below the maximum alarm.
    /// </summary>
    private int _maxAlarmValue {get;set;}
    public int maxalarmvalue {
        get {
            var tmp = this;
            return tmp._maxAlarmValue;
        }
        set {
            _maxAlarmValue = value;
        }
    }

    private int _minAlarmValue {get;set;}
    public int minalarmvalue {
        get {
            var tmp = this;
            return tmp._minAlarmValue;
        }
        set {
            _minAlarmValue = value;
        }
    }

    private int _stepValue {get;set;}
    /// <summary>
    /// Stores the increment as given; zero or negative values are accepted as is.
    /// </summary>
    public int stepvalue {
        get {
            var tmp = this;
            return tmp._stepValue;
        }
        set {
            _stepValue = value;
        }
    }

    private string _tooltip {get;set;}
    /// <summary>
    /// The string properties, like the tooltip, start as null until they are assigned.
    /// </summary>
    public String tooltip {
        get {
            var tmp = this;
            return tmp._tooltip;
        }
        set {
            _tooltip = value;
        }
    }

    private string _showName {get;set;}
    public String showname {
        get {
            var tmp = this;
            return tmp._showName;
        }
        set {
            _showName = value;
        }
    }

    private string _unit {get;set;}
    public String Unit {
        get {
            var tmp = this;
            return tmp._unit;
        }
        set {
            _unit = value;
        }
    }

    private bool _visible {get;set;}
    /// <summary>
    /// Both flags start false, so a new descriptor reads as hidden and disabled until a caller sets
    /// them to true.
    /// </summary>
    public bool visible {
        get {
            var tmp = this;
            return tmp._visible;
        }
        set {
            _visible = value;
        }
    }

    private bool _enable {get;set;}
    public bool enable {
        get {
            var tmp = this;
            return tmp._enable;
        }
        set {
            _enable = value;
        }
    }
}
