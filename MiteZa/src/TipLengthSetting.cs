/// <summary>
/// Stores the metadata for a single numeric setting: value in use, value to restore, hard limits,
/// alarm limits, increment, decimal count, help text, label, unit, and visible and enabled flags.
/// Each property is a plain pass-through to one private field; setting one never updates another,
/// clamps, rounds or raises an event. A caller can thus store a current value outside minValue to
/// maxValue or a minimum above the maximum, and any such rule must be kept by the code that fills
/// this object.
/// </summary>
internal sealed class TipLengthSetting
{
    private string typeValue;

    /// <summary>
    /// Not rounded to decimalPlaces or snapped to stepValue when set.
    /// </summary>
    private double currentValue;

    private double defaultValue;

    private double maxValue;

    private double minValue;

    private double maxAlarmValue;

    private double minAlarmValue;

    /// <summary>
    /// Zero or negative steps are accepted, and nothing here uses the step.
    /// </summary>
    private double stepValue;

    private int decimalPlaces;

    private string toolTip;

    private string showName;

    private string unitName;

    private bool isVisible;

    private bool isEnabled;

    public string type
    {
        get
        {
            return typeValue;
        }
        set
        {
            typeValue = value;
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
            return decimalPlaces;
        }
        set
        {
            decimalPlaces = value;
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

    /// <summary>
    /// Only the stored flag; it does not itself disable anything.
    /// </summary>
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
