/*
 * Holds the state of one selectable option: a type string, current and default integers, a tooltip
 * and display name, visible and enabled flags, and two object lists. Every property reads or
 * writes its backing field directly with no validation, so nothing checks currentvalue or
 * defaultvalue against either list.
 */
using System.Collections.Generic;

internal sealed class ChoiceParameter {
	private string _type;

	private int _currentValue;

	private int _defaultValue;

	private string _tooltip;

	private string _showName;

	private bool _visible;

	private bool _enable;

	private List<object> _showList;

	private List<object> _valueList;

	public string type 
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

	/// <summary>
	/// The setter stores the caller's list reference, so later changes to that list show through
	/// this property.
	/// </summary>
	public List<object> showlist 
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

	public List<object> valuelist 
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
