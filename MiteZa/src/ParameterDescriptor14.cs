/// <summary>
/// Holds the description of one numeric parameter: its type, its current and default values, its
/// range, alarm limits and step, its decimal places, and its tooltip, display name, unit, visible
/// and enabled flags. Each property reads and writes its own private field with no validation, so
/// nothing keeps the current value inside the min/max or alarm limits. The property names are
/// mostly lowercase and differ from the field names.
/// </summary>
internal sealed class ParameterDescriptor14 {
    public string Type {
        get {
            return type;
        }
        set => type = value;
    }

    public double currentvalue {
        get {
            return currentValue;
        }
        set => currentValue = value;
    }

    public double defaultvalue {
        get {
            return defaultValue;
        }
        set => defaultValue = value;
    }

    public double maxvalue {
        get {
            return maxValue;
        }
        set => maxValue = value;
    }

    public double minvalue {
        get {
            return minValue;
        }
        set => minValue = value;
    }

    public double maxalarmvalue {
        get {
            return maxAlarmValue;
        }
        set => maxAlarmValue = value;
    }

    public double minalarmvalue {
        get {
            return minAlarmValue;
        }
        set => minAlarmValue = value;
    }

    public double stepvalue {
        get {
            return stepValue;
        }
        set => stepValue = value;
    }

    /// <summary>
    /// The @ prefix lets the C# keyword serve as the property name, so callers see it as decimal;
    /// it holds the decimal-place count.
    /// </summary>
    public int @decimal {
        get {
            return decimalPlaces;
        }
        set => decimalPlaces = value;
    }

    public string tooltip {
        get {
            return tooltipText;
        }
        set => tooltipText = value;
    }

    public string showname {
        get {
            return showName;
        }
        set => showName = value;
    }

    public string Unit {
        get {
            return unit;
        }
        set => unit = value;
    }

    public bool visible {
        get {
            return isVisible;
        }
        set => isVisible = value;
    }

    public bool enable {
        get {
            return isEnabled;
        }
        set => isEnabled = value;
    }

    /// <summary>
    /// Until assigned, the string fields are null, the numbers 0 and the flags false.
    /// </summary>
    private string type;
    private double currentValue;
    private double defaultValue;
    private double maxValue;
    private double minValue;
    private double maxAlarmValue;
    private double minAlarmValue;
    private double stepValue;
    private int decimalPlaces;
    private string tooltipText;
    private string showName;
    private string unit;
    private bool isVisible;
    private bool isEnabled;
}
