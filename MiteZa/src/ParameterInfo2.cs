/*
 * Holds metadata for one numeric parameter: current and default value, hard limits, alarm limits,
 * step and decimal count, plus display name, tooltip, unit, visibility and enabled state. Each
 * lowercase property reads and writes its private field with no checks, so nothing keeps the
 * current value inside the limits or the alarm limits inside the hard ones.
 */
using MiteZa.fsettings;

internal sealed class ParameterInfo2
{
    private string typeName;
    private double currentValue;
    private double defaultValue;
    private double maxValue;
    private double minValue;
    private double maxAlarmValue;
    private double minAlarmValue;
    private double stepValue;
    private int decimals;
    public string type
    {
        get { return typeName; }
        set { typeName = value; }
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

    /// <summary>
    /// The @ prefix is needed because decimal is a C# keyword.
    /// </summary>
    public int @decimal
    {
        get { return decimals; }
        set { decimals = value; }
    }

    private string tooltipText;
    public string tooltip
    {
        get { return tooltipText; }
        set { tooltipText = value; }
    }

    private string showName;
    public string showname
    {
        get { return showName; }
        set { showName = value; }
    }

    private string unitName;
    /// <summary>
    /// The @ is accepted here but not required, since unit is not a keyword.
    /// </summary>
    public string @unit
    {
        get { return unitName; }
        set { unitName = value; }
    }

    private bool isVisible;
    public bool visible
    {
        get { return isVisible; }
        set { isVisible = value; }
    }

    private bool isEnabled;
    public bool enable
    {
        get { return isEnabled; }
        set { isEnabled = value; }
    }
}
