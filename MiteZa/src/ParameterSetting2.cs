/// <summary>
/// Plain data holder for one numeric setting. It stores current and default values, min and max
/// limits, alarm limits, a step and a decimal count. It also stores display texts (tooltip, shown
/// name, unit) and visible and enabled flags. Every property passes straight through to its field
/// with no validation or clamping. Nothing here enforces min &lt;= current &lt;= max, an ordering
/// of the alarm limits, a positive step or a non-negative decimal count, so whatever reads these
/// values has to check them. Unset values stay at 0, null or false.
/// </summary>
internal sealed class ParameterSetting2
{
    private string parameterType;

    private double currentValue;

    private double defaultValue;

    private double maxValue;

    private double minValue;

    private double maxAlarmValue;

    private double minAlarmValue;

    private double stepValue;

    private int decimals;

    private string tooltipText;

    private string showNameText;

    private string unitText;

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
            return showNameText;
        }
        set
        {
            showNameText = value;
        }
    }

    public string Unit
    {
        get
        {
            return unitText;
        }
        set
        {
            unitText = value;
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
