/*
 * Describes one setting: a type name, an integer current value and default value, a tooltip, a
 * display name, visibility and enabled flags, and two string lists for display entries and values.
 * Every property is a plain get/set over its field with no validation, so the lists may be null.
 */
using System.Collections.Generic;

internal sealed class SettingDescriptor4
{
    private string valueType;

    private int currentValue;

    private int defaultValue;

    private string tooltipText;

    private string displayName;

    private bool isVisible;

    private bool isEnabled;

    private List<string> displayList;

    private List<string> values;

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

    /// <summary>
    /// The setter stores any int; nothing here ties it to a position in valuelist or showlist.
    /// </summary>
    public int currentvalue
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

    public int defaultvalue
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

    /// <summary>
    /// The setter keeps a reference to the caller's list, so later changes to that list show
    /// through here.
    /// </summary>
    public List<string> showlist
    {
        get
        {
            return displayList;
        }
        set
        {
            displayList = value;
        }
    }

    public List<string> valuelist
    {
        get
        {
            return values;
        }
        set
        {
            values = value;
        }
    }
}
