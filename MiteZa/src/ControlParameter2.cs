/// <summary>
/// Holds the description of one numeric control parameter: its type, current and default values,
/// allowed range, alarm limits, step, decimal places, tooltip, display name, unit, and visible and
/// enabled flags. Every property is a plain get/set over its own backing field, with no range
/// checks. So nothing keeps currentvalue between minvalue and maxvalue, or the alarm limits inside
/// that range. Each property name differs from its field name in case or wording only.
/// </summary>
internal sealed class ControlParameter2
{
    /// <summary>
    /// The four string fields start as null, because nothing here assigns them defaults.
    /// </summary>
    private string parameterType;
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
    private string unitName;
    /// <summary>
    /// isVisible and isEnabled start false, because no constructor or initializer sets them.
    /// </summary>
    private bool isVisible;
    private bool isEnabled;
    public string ParameterType
    {
        get
        {
            return parameterType;
        }
        set
        {
            parameterType = value;
        }
    }
    public double currentvalue
    {
        get
        {
            return currentValue;
        }
        set
        {
            currentValue = value;
        }
    }
    public double defaultvalue
    {
        get
        {
            return defaultValue;
        }
        set
        {
            defaultValue = value;
        }
    }
    public double maxvalue
    {
        get
        {
            return maxValue;
        }
        set
        {
            maxValue = value;
        }
    }
    public double minvalue
    {
        get
        {
            return minValue;
        }
        set
        {
            minValue = value;
        }
    }
    public double maxalarmvalue
    {
        get
        {
            return maxAlarmValue;
        }
        set
        {
            maxAlarmValue = value;
        }
    }
    public double minalarmvalue
    {
        get
        {
            return minAlarmValue;
        }
        set
        {
            minAlarmValue = value;
        }
    }
    public double stepvalue
    {
        get
        {
            return stepValue;
        }
        set
        {
            stepValue = value;
        }
    }
    /// <summary>
    /// The @ prefix is needed because decimal is a C# keyword; the property itself is named
    /// decimal.
    /// </summary>
    public int @decimal
    {
        get
        {
            return decimals;
        }
        set
        {
            decimals = value;
        }
    }
    public string tooltip
    {
        get
        {
            return toolTip;
        }
        set
        {
            toolTip = value;
        }
    }
    public string showname
    {
        get
        {
            return showName;
        }
        set
        {
            showName = value;
        }
    }
    public string Unit
    {
        get
        {
            return unitName;
        }
        set
        {
            unitName = value;
        }
    }
    public bool visible
    {
        get
        {
            return isVisible;
        }
        set
        {
            isVisible = value;
        }
    }
    public bool enable
    {
        get
        {
            return isEnabled;
        }
        set
        {
            isEnabled = value;
        }
    }
}
