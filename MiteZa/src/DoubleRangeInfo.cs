/*
 * Carries the description of one numeric setting: current and default value, lower and upper
 * bounds, lower and upper alarm limits, a step size, a count of decimal places, a unit label, a
 * display name, tooltip text, a value-type string, and visibility and enabled flags. Every
 * property is a plain pass-through to its private field. Nothing here keeps the value inside the
 * bounds, orders min below max, or rounds to the step or decimal count. Any such rule has to be
 * applied by the code that fills or reads the object.
 */
using System;

internal sealed class DoubleRangeInfo
{
    private string Type;
    private double CurrentValue;
    private double DefaultValue;
    private double MaxValue;
    private double MinValue;
    private double MaxAlarmValue;
    private double MinAlarmValue;
    private double StepValue;
    private int DecimalPoint;
    private string Tooltip;
    private string ShowName;
    private string UnitText;
    private bool Visible;
    private bool Enable;

    public string ValueType
    {
        get
        {
            return Type;
        }
        set
        {
            Type = value;
        }
    }

    /// <summary>
    /// Stored as given, so a value outside minvalue..maxvalue or the alarm limits is kept
    /// unchanged.
    /// </summary>
    public double currentvalue
    {
        get
        {
            return CurrentValue;
        }
        set
        {
            CurrentValue = value;
        }
    }

    public double defaultvalue
    {
        get
        {
            return DefaultValue;
        }
        set
        {
            DefaultValue = value;
        }
    }

    public double maxvalue
    {
        get
        {
            return MaxValue;
        }
        set
        {
            MaxValue = value;
        }
    }

    public double minvalue
    {
        get
        {
            return MinValue;
        }
        set
        {
            MinValue = value;
        }
    }

    public double maxalarmvalue
    {
        get
        {
            return MaxAlarmValue;
        }
        set
        {
            MaxAlarmValue = value;
        }
    }

    public double minalarmvalue
    {
        get
        {
            return MinAlarmValue;
        }
        set
        {
            MinAlarmValue = value;
        }
    }

    /// <summary>
    /// Zero until set, like every numeric field here.
    /// </summary>
    public double stepvalue
    {
        get
        {
            return StepValue;
        }
        set
        {
            StepValue = value;
        }
    }

    public int @decimal
    {
        get
        {
            return DecimalPoint;
        }
        set
        {
            DecimalPoint = value;
        }
    }

    public string tooltip
    {
        get
        {
            return Tooltip;
        }
        set
        {
            Tooltip = value;
        }
    }

    public string showname
    {
        get
        {
            return ShowName;
        }
        set
        {
            ShowName = value;
        }
    }

    public string Unit
    {
        get
        {
            return UnitText;
        }
        set
        {
            UnitText = value;
        }
    }

    public bool visible
    {
        get
        {
            return Visible;
        }
        set
        {
            Visible = value;
        }
    }

    public bool enable
    {
        get
        {
            return Enable;
        }
        set
        {
            Enable = value;
        }
    }
}
