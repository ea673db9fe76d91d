/*
 * Holds one setting's data as plain get/set properties over private fields, with no validation,
 * defaults or change notification.
 */
using System.Collections.Generic;


sealed class SettingItem8
{
	/// <summary>
	/// Starts null, like the other string fields, until a caller sets it.
	/// </summary>
	private string _valueType;
	
	/// <summary>
	/// The int fields start at 0 and the bool fields at false, and the setters store any value
	/// without range checks.
	/// </summary>
	private int _currentValue;
	
	private int _defaultValue;
	
	private string _tooltip;
	
	private string _showName;
	
	private bool _visible;
	
	private bool _enable;
	
	/// <summary>
	/// Both lists start null, so readers must handle a missing list. The setter keeps the caller's
	/// list reference, so later edits to that list are seen here.
	/// </summary>
	private List<string> _showList;
	
	private List<string> _valueList;

	public string ValueType
    {
        get
        {
            return _valueType;
        }
        set
        {
            _valueType = value;
        }
    }

    /// <summary>
    /// The current and default values are stored separately, and nothing in this class copies the
    /// default into the current value.
    /// </summary>
    public int currentvalue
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

    public int defaultvalue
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

    public List<string> showlist
    {
        get
        {
            return _showList;
        }
        set
        {
            _showList = value;
        }
    }

    public List<string> valuelist
    {
        get
        {
            return _valueList;
        }
        set
        {
            _valueList = value;
        }
    }
}
