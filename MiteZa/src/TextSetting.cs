/*
 * Text counterpart of the numeric settings: a JSON-bound item with string current and default
 * values, tooltip, display name, and visible and enabled flags, but no range, step or unit. Every
 * property is a plain pass-through.
 */
using System.Text.Json.Serialization;

internal sealed class TextSetting
{
    private string _itemType;
    private string _currentValue;
    private string _defaultValue;
    private string _tooltip;
    private string _showName;
    private bool _visible;
    private bool _enable;

    /// <summary>
    /// ItemType is written and read as "type", and the other properties use their own names.
    /// </summary>
    [JsonPropertyName("type")]
    public string ItemType
    {
        get { return this._itemType; }
        set
        {
            _itemType = value;
        }
    }

    public string currentvalue
    {
        get { return this._currentValue; }
        set
        {
            _currentValue = value;
        }
    }

    public string defaultvalue
    {
        get { return this._defaultValue; }
        set
        {
            _defaultValue = value;
        }
    }

    public string tooltip
    {
        get { return this._tooltip; }
        set
        {
            _tooltip = value;
        }
    }

    public string showname
    {
        get { return this._showName; }
        set
        {
            _showName = value;
        }
    }

    /// <summary>
    /// Missing flags deserialize as false.
    /// </summary>
    public bool visible
    {
        get { return this._visible; }
        set
        {
            _visible = value;
        }
    }

    public bool enable
    {
        get { return this._enable; }
        set
        {
            _enable = value;
        }
    }
}
