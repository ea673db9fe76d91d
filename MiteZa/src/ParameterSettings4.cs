/// <summary>
/// Holds the settings of one numeric parameter for display and editing: its type name, current and
/// default values, minimum and maximum, minimum and maximum alarm values, step size, decimal
/// places, tooltip, display name, unit, and visible and enabled flags. Each lower-case property
/// reads and writes one private field directly with no checks. Nothing here keeps the current value
/// between the minimum and maximum, the alarm values inside that range, or the decimal count
/// non-negative, so any such rule belongs to the code that fills or reads the object. A new
/// instance starts with zero numbers, null strings and both flags false until set.
/// </summary>
internal sealed class ParameterSettings4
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

    private string toolTipText;

    private string displayName;

    private string unitName;

    private bool isVisible;

    private bool isEnabled;

    public string type
    {
        get
        {
            return typeName;
        }
        set
        {
            typeName = value;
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
            return toolTipText;
        }
        set
        {
            toolTipText = value;
        }
    }

    public string showname
    {
        get
        {
            return displayName;
        }
        set
        {
            displayName = value;
        }
    }

    public string unit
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
