/// <summary>
/// Holds the description of one numeric parameter. It keeps its current and default values, a
/// min/max range, separate min/max alarm limits, a step size, a decimal count, a type string,
/// tooltip, display name and unit, and visible and enabled flags. Each property only reads or
/// writes its own backing field. Nothing here clamps the current value to the range, checks that
/// the alarm limits lie inside it, or rounds to the decimal count. Any such rule must be kept by
/// whatever code fills or reads this object.
/// </summary>
internal sealed class ParameterSettings3
{
    private string type;
    private double currentValue;
    private double defaultValue;
    private double maxValue;
    private double minValue;
    private double maxAlarmValue;
    private double minAlarmValue;
    private double stepValue;
    private int decimals;
    private string toolTip;
    private string showName;
    private string unit;
    private bool isVisible;
    private bool isEnabled;

    public string Type
    {
        get { return type; }
        set { type = value; }
    }

    public double currentvalue
    {
        get { return currentValue; }
        set { currentValue = value; }
    }

    public double defaultvalue
    {
        get { return defaultValue; }
        set { defaultValue = value; }
    }

    public double maxvalue
    {
        get { return maxValue; }
        set { maxValue = value; }
    }

    public double minvalue
    {
        get { return minValue; }
        set { minValue = value; }
    }

    public double maxalarmvalue
    {
        get { return maxAlarmValue; }
        set { maxAlarmValue = value; }
    }

    public double minalarmvalue
    {
        get { return minAlarmValue; }
        set { minAlarmValue = value; }
    }

    public double stepvalue
    {
        get { return stepValue; }
        set { stepValue = value; }
    }

    public int @decimal
    {
        get { return decimals; }
        set { decimals = value; }
    }

    public string tooltip
    {
        get { return toolTip; }
        set { toolTip = value; }
    }

    public string showname
    {
        get { return showName; }
        set { showName = value; }
    }

    public string Unit
    {
        get { return unit; }
        set { unit = value; }
    }

    public bool visible
    {
        get { return isVisible; }
        set { isVisible = value; }
    }

    public bool enable
    {
        get { return isEnabled; }
        set { isEnabled = value; }
    }
}
