/// <summary>
/// Plain data holder for one numeric setting: a type string, current and default values, hard
/// minimum and maximum, alarm minimum and maximum, a step, a decimal count, tooltip, display name
/// and unit text, and visibility and enabled flags. Each property just reads or writes its backing
/// field; setters do no clamping, so currentvalue can lie outside minvalue..maxvalue, and nothing
/// keeps the minimums below the maximums or the alarm bounds inside the hard ones. The decimal
/// property carries a leading @ because decimal is a C# keyword. Fields start at 0 for numbers,
/// null for strings and false for both flags.
/// </summary>
internal sealed class ValueParameter
{
    private string valueType;

    private double currentValue;

    private double defaultValue;

    private double maxValue;

    private double minValue;

    private double maxAlarmValue;

    private double minAlarmValue;

    private double stepValue;

    private int decimals;

    private string tooltipText;

    private string displayName;

    private string unitName;

    private bool isVisible;

    private bool isEnabled;

    public string ValueType
    {
        get
        {
            return valueType;
        }

        set
        {
            valueType = value;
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
            return tooltipText;
        }

        set
        {
            tooltipText = value;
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
