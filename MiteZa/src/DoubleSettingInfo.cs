/*
 * Describes one numeric setting with the same members as DoubleRangeInfo: value, default, bounds,
 * alarm limits, step, decimal places, unit, display name, tooltip, value type, and visibility and
 * enabled flags. Each property only reads or assigns its private field, so the object imposes no
 * relation between them. A current value above maxvalue, a minvalue greater than maxvalue, a zero
 * or negative step, or a negative decimal count are all accepted and returned as stored.
 */
using System;

internal sealed class DoubleSettingInfo
{
    private string Type;
    private double CurrentValue;
    private double DefaultValue;
    private double MaxValue;
    private double MinValue;
    /// <summary>
    /// The alarm limits are separate from the hard bounds and are not checked against them or
    /// against the current value.
    /// </summary>
    private double MaxAlarmValue;
    private double MinAlarmValue;
    private double StepValue;
    private int DecimalPoint_;
    private string Tooltip;
    private string ShowName;
    private string UnitText;
    private bool Visible;
    /// <summary>
    /// The string fields start null, and the numeric and bool fields start at zero and false, until
    /// assigned.
    /// </summary>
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
            return DecimalPoint_;
        }
        set
        {
            DecimalPoint_ = value;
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
