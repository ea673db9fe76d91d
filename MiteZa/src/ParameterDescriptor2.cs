/// <summary>
/// Holds the description of one integer-valued parameter: its current and default values, a hard
/// min and max, a separate alarm min and max, a step, display text, a unit, and visible and enabled
/// flags. Every property is a plain pass-through with no checks. Nothing keeps the current value
/// within min and max, or the alarm bounds inside the hard bounds.
/// </summary>
internal sealed class ParameterDescriptor2 {
    /// <summary>
    /// ParameterType is a free string and is not checked against the values stored here.
    /// </summary>
    private string parameterType;
    private int currentValue;
    private int defaultValue;
    private int maxValue;
    private int minValue;
    /// <summary>
    /// The alarm bounds are stored independently of minValue and maxValue, and no order among the
    /// four is enforced.
    /// </summary>
    private int maxAlarmValue;
    private int minAlarmValue;
    /// <summary>
    /// The step is stored as given, and zero or negative values are not rejected.
    /// </summary>
    private int stepValue;
    private string toolTip;
    private string showName;
    private string unit;
    private bool isVisible;
    private bool isEnabled;

    public string ParameterType {
        get { return this.parameterType; }
        set { this.parameterType = value; }
    }

    public int currentvalue {
        get { return this.currentValue; }
        set { this.currentValue = value; }
    }

    public int defaultvalue {
        get { return this.defaultValue; }
        set { this.defaultValue = value; }
    }

    public int maxvalue {
        get { return this.maxValue; }
        set { this.maxValue = value; }
    }

    public int minvalue {
        get { return this.minValue; }
        set { this.minValue = value; }
    }

    public int maxalarmvalue {
        get { return this.maxAlarmValue; }
        set { this.maxAlarmValue = value; }
    }

    public int minalarmvalue {
        get { return this.minAlarmValue; }
        set { this.minAlarmValue = value; }
    }

    public int stepvalue {
        get { return this.stepValue; }
        set { this.stepValue = value; }
    }

    public string tooltip {
        get { return this.toolTip; }
        set { this.toolTip = value; }
    }

    public string showname {
        get { return this.showName; }
        set { this.showName = value; }
    }

    public string Unit {
        get { return this.unit; }
        set { this.unit = value; }
    }

    public bool visible {
        get { return this.isVisible; }
        set { this.isVisible = value; }
    }

    public bool enable {
        get { return this.isEnabled; }
        set { this.isEnabled = value; }
    }
}
