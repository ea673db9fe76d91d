/*
 * Holds one numeric setting as plain properties: a kind, current and default values, a hard range,
 * an alarm range, a step, a decimal count, display text, and visible and enabled flags. Every
 * setter stores its value unchanged. Nothing here keeps the current value within min and max,
 * orders the bounds or rounds to the decimal count, so any such rule has to be applied by the code
 * that fills or reads the object.
 */
using SkiaSharp;

internal sealed class NumericParameter8
{
    private string kind;

    private double currentValue;

    private double defaultValue;

    private double maxValue;

    private double minValue;

    /// <summary>
    /// A second range beside minValue and maxValue; nothing here requires it to lie inside them.
    /// </summary>
    private double maxAlarmValue;

    private double minAlarmValue;

    private double stepValue;

    /// <summary>
    /// A plain int count of decimal places that is not checked, so a negative count is stored as
    /// given.
    /// </summary>
    private global::System.Int32 decimalPlaces;

    private string toolTip;

    private string showName;

    private string unitText;

    private bool isVisible;

    private bool isEnabled;

    public string Kind
    {
        get
        {
            return kind;
        }
        set
        {
            kind = value;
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
    /// The @ prefix is required because decimal is a C# keyword; the property's name is still
    /// decimal.
    /// </summary>
    public global::System.Int32 @decimal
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
            return unitText;
        }
        set
        {
            unitText = value;
        }
    }

    /// <summary>
    /// visible and enable are independent flags, and both are false until set.
    /// </summary>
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
