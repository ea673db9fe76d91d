using System.Collections.Generic;

/// <summary>
/// Represents a configurable option with its values, display text and state.
/// </summary>
internal sealed class ConfigOption
{
    /// <summary>
    /// Backing field for the option type.
    /// </summary>
    private string itemType;

    /// <summary>
    /// Backing field for the current value.
    /// </summary>
    private int currentValue;

    /// <summary>
    /// Backing field for the default value.
    /// </summary>
    private int defaultValue;

    /// <summary>
    /// Backing field for the tooltip text.
    /// </summary>
    private string toolTip;

    /// <summary>
    /// Backing field for the display name.
    /// </summary>
    private string showName;

    /// <summary>
    /// Backing field for the visibility flag.
    /// </summary>
    private bool isVisible;

    /// <summary>
    /// Backing field for the enabled flag.
    /// </summary>
    private bool isEnabled;

    /// <summary>
    /// Backing field for the displayed choices.
    /// </summary>
    private List<object> showList;

    /// <summary>
    /// Backing field for the values of the choices.
    /// </summary>
    private List<object> valueList;

    /// <summary>
    /// Gets or sets the type of the option.
    /// </summary>
    public string ItemType
    {
        get
        {
            // The type is kept as a string and is not checked against the value lists.
            ConfigOption option = this;
            return option.itemType;
        }
        set
        {
            itemType = value;
        }
    }

    /// <summary>
    /// Gets or sets the current value.
    /// </summary>
    public int currentvalue
    {
        get
        {
            ConfigOption option = this;
            return option.currentValue;
        }
        set
        {
            currentValue = value;
        }
    }

    /// <summary>
    /// Gets or sets the default value.
    /// </summary>
    public int defaultvalue
    {
        get
        {
            ConfigOption option = this;
            return option.defaultValue;
        }
        set
        {
            defaultValue = value;
        }
    }

    /// <summary>
    /// Gets or sets the tooltip text.
    /// </summary>
    public string tooltip
    {
        get
        {
            ConfigOption option = this;
            return option.toolTip;
        }
        set
        {
            toolTip = value;
        }
    }

    /// <summary>
    /// Gets or sets the display name.
    /// </summary>
    public string showname
    {
        get
        {
            ConfigOption option = this;
            return option.showName;
        }
        set
        {
            showName = value;
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the option is visible.
    /// </summary>
    public bool visible
    {
        get
        {
            ConfigOption option = this;
            return option.isVisible;
        }
        set
        {
            isVisible = value;
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the option is enabled.
    /// </summary>
    public bool enable
    {
        get
        {
            ConfigOption option = this;
            return option.isEnabled;
        }
        set
        {
            isEnabled = value;
        }
    }

    /// <summary>
    /// Gets or sets the displayed choices.
    /// </summary>
    public List<object> showlist
    {
        get
        {
            ConfigOption option = this;
            // The list itself is returned, not a copy, so a caller's edits change this option.
            return option.showList;
        }
        set
        {
            // The assigned list is stored by reference, so the caller and the option share it.
            showList = value;
        }
    }

    /// <summary>
    /// Gets or sets the values of the choices.
    /// </summary>
    public List<object> valuelist
    {
        get
        {
            ConfigOption option = this;
            // The list itself is returned, so changing it also changes the stored choices.
            return option.valueList;
        }
        set
        {
            valueList = value;
        }
    }
}
