/// <summary>
/// Holds the state of one on/off option: a type string, current and default flags, a tooltip and
/// display name, and visible and enabled flags. Each property reads or writes its backing field
/// with no validation or change notice, so setting currentvalue leaves defaultvalue unchanged.
/// </summary>
internal sealed class ToggleParameter {
	private string _type;

	private bool _currentValue;

	private bool _defaultValue;

	private string _tooltip;

	private string _showName;

	private bool _visible;

	private bool _enable;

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

	public bool currentvalue 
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

	public bool defaultvalue 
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
