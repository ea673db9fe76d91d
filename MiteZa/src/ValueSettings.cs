/// <summary>
/// Holds one numeric setting, like TextSettings but with double values, limits, alarm limits, step,
/// decimals and unit. Setters store values as given: nothing keeps currentvalue between minvalue
/// and maxvalue, orders the alarm limits or rejects a zero step.
/// </summary>
internal sealed class ValueSettings
{
    private string dataType;

    /// <summary>
    /// Doubles missing from the JSON stay 0, so a document without limits yields minvalue and
    /// maxvalue both 0.
    /// </summary>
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

    /// <summary>
    /// DataType and Unit have explicit JSON names, which stay fixed even if the serializer applies
    /// a naming policy to the other properties.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("type")]
    public string DataType
    {
        get
        {
            return dataType;
        }
        set
        {
            dataType = value;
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
    /// The @ prefix lets the keyword decimal serve as the property name, so its JSON name is
    /// decimal; it stores an int.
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

    [System.Text.Json.Serialization.JsonPropertyName("unit")]
    public string Unit
    {
        get
        {
            return unit;
        }
        set
        {
            unit = value;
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
