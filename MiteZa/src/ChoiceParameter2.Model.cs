/// <summary>
/// Plain holder for a choice-type setting. It has an int current value and an int default value, a
/// tooltip, a display name, visible and enable flags, and two string lists, showlist and valuelist.
/// Nothing here links the two lists or checks currentvalue against the length of either list. The
/// lower-case property names serve as serialized keys as they stand.
/// </summary>
internal sealed class ChoiceParameter2
{
    private string _type;

    public string type
    {
        get { return _type; }
        set { _type = value; }
    }

    private int _currentValue;

    public int currentvalue
    {
        get { return _currentValue; }
        set { _currentValue = value; }
    }

    private int _defaultValue;

    public int defaultvalue
    {
        get { return _defaultValue; }
        set { _defaultValue = value; }
    }

    private string _tooltip;

    public string tooltip
    {
        get { return _tooltip; }
        set { _tooltip = value; }
    }

    private string _showName;

    public string showname
    {
        get { return _showName; }
        set { _showName = value; }
    }

    private bool _visible;

    public bool visible
    {
        get { return _visible; }
        set { _visible = value; }
    }

    private bool _enable;

    public bool enable
    {
        get { return _enable; }
        set { _enable = value; }
    }

    /// <summary>
    /// Both lists are null until something assigns them, because neither field is initialized.
    /// </summary>
    private System.Collections.Generic.List<string> _showList;

    public System.Collections.Generic.List<string> showlist
    {
        get { return _showList; }
        set { _showList = value; }
    }

    private System.Collections.Generic.List<string> _valueList;

    public System.Collections.Generic.List<string> valuelist
    {
        get { return _valueList; }
        set { _valueList = value; }
    }
}
