/*
 * JSON-mapped description of one setting. Its type, current and default values, tooltip and
 * display name are all strings, and two flags control visibility and enabling. The properties only
 * wrap their fields, with no parsing or checks.
 */
using System.Text.Json.Serialization;

internal sealed class SettingItem4
{
    private string _type;

    /// <summary>
    /// Kept as text whatever the setting type says, so no conversion happens here.
    /// </summary>
    private string _currentValue;

    private string _defaultValue;

    private string _tooltip;

    private string _showName;

    /// <summary>
    /// bool defaults to false, so JSON without this key leaves the item hidden.
    /// </summary>
    private bool _visible;

    /// <summary>
    /// Likewise false by default, leaving the item disabled when the key is absent.
    /// </summary>
    private bool _enable;

    /// <summary>
    /// Only this property is renamed, mapping the JSON key "type"; the others serialize under their
    /// own names unless the options apply a naming policy.
    /// </summary>
    [JsonPropertyName("type")]
    public string SettingType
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

    public string currentvalue
    {
        get
        {
            return _currentValue;
        }
        set
        {
            _currentValue = value;
        }
    }

    public string defaultvalue
    {
        get
        {
            return _defaultValue;
        }
        set
        {
            _defaultValue = value;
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
            return _showName;
        }
        set
        {
            _showName = value;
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
