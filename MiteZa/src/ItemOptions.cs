/// <summary>
/// Holds the settings of one option item: a type string, its current and default boolean values, a
/// tooltip, a display name, and visible and enabled flags. Each of the seven private fields has one
/// public property. Each getter returns its field and each setter stores the given value with no
/// checks or side effects, so the class only carries data.
/// </summary>
class ItemOptions
{
    private string itemType;

    private bool currentValue;

    private bool defaultValue;

    private string toolTip;

    private string showName;

    private bool isVisible;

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
