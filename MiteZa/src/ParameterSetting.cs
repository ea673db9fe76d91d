/// <summary>
/// 打印机设置控件属性类
/// </summary>
internal sealed class ParameterSetting
{
    /// <summary>
    /// A plain settable type tag; nothing in this class reads or checks it.
    /// </summary>
    private string parameterType;
    /// <summary>
    /// No setter clamps the current value to minValue/maxValue or rounds it to decimalPlaces, so
    /// callers must keep it in range.
    /// </summary>
    private double currentValue;
    private double defaultValue;
    private double maxValue;
    private double minValue;
    /// <summary>
    /// The alarm bounds are held separately from the hard min/max limits, and nothing enforces any
    /// relation between the two pairs.
    /// </summary>
    private double maxAlarmValue;
    private double minAlarmValue;
    /// <summary>
    /// The step size is stored as given; zero or negative steps are not rejected.
    /// </summary>
    private double stepValue;
    private int decimalPlaces;
    private string toolTip;
    private string showName;
    private string unit;
    /// <summary>
    /// Visibility and enabled state are independent flags. Both default to false, so a new instance
    /// is hidden and disabled until they are set.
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
    /// <summary>
    /// The public property names are lowercase and differ from the backing field names. Outside
    /// code uses the lowercase forms, so renaming them changes the public surface.
    /// </summary>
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
