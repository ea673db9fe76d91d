/// <summary>
/// Holds one setting's item type, current and default flags, tooltip, display name, visibility and
/// enabled state, each exposed through a plain property that stores and returns the value with no
/// checks.
/// </summary>
internal sealed class SettingItem
{
    private string itemType;
    private bool currentValue = false;
    /// <summary>
    /// currentValue and defaultValue are independent; setting one never changes the other.
    /// </summary>
    private bool defaultValue = false;
    private string toolTip;
    private string showName;
    /// <summary>
    /// Starts false, so an item is not visible until visible is set.
    /// </summary>
    private bool isVisible = false;
    /// <summary>
    /// With no initializer, it also starts false.
    /// </summary>
    private bool isEnabled;
    public string ItemType
    {
        get
        {
            return itemType;
        }
        set
        {
            itemType = value;
        }
    }
    public bool currentvalue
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
    public bool defaultvalue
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
