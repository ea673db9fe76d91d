/*
 * Holds one on/off setting: its current and default values, a value-type string, display name,
 * tooltip text, and visibility and enabled flags. Each property reads or writes its backing field
 * directly, with no checks, conversion or change notification. As a result, currentvalue can
 * differ from defaultvalue until a caller copies one into the other.
 */
using System;
using System.Windows.Forms;

internal sealed class BooleanSettingInfo
{
    private string Type;
    /// <summary>
    /// Starts false, as does every bool field here, until a caller sets it.
    /// </summary>
    private bool CurrentValue;
    private bool DefaultValue;
    private string Tooltip;
    private string ShowName;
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

    public bool currentvalue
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

    public bool defaultvalue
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
