/// <summary>
/// Holds one boolean setting: its kind string, current and default values, tooltip, display name,
/// and visible and enable flags. Each property reads or writes its backing field directly. There is
/// no validation and no change notification. Nothing here links currentvalue to defaultvalue, so
/// the class never copies the default into the current value itself. A new instance starts with
/// null strings and all three flags false.
/// </summary>
internal sealed class ConfigItem3
{
    private string _type;

    private bool _currentvalue;

    private bool _defaultvalue;

    private string _tooltip;

    private string _showname;

    private bool _visible;

    private bool _enable;

    public string Kind
    {
        get
        {
            return _type;
        }
        set
        {
            _type = value;
        }
    }

    public bool currentvalue
    {
        get
        {
            return _currentvalue;
        }
        set
        {
            _currentvalue = value;
        }
    }

    public bool defaultvalue
    {
        get
        {
            return _defaultvalue;
        }
        set
        {
            _defaultvalue = value;
        }
    }

    public string tooltip
    {
        get
        {
            return _tooltip;
        }
        set
        {
            _tooltip = value;
        }
    }

    public string showname
    {
        get
        {
            return _showname;
        }
        set
        {
            _showname = value;
        }
    }

    public bool visible
    {
        get
        {
            return _visible;
        }
        set
        {
            _visible = value;
        }
    }

    public bool enable
    {
        get
        {
            return _enable;
        }
        set
        {
            _enable = value;
        }
    }
}
