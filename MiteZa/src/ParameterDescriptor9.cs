/// <summary>
/// Holds one parameter's settings as plain get/set properties: a type tag, the current and default
/// values, a range, an alarm range and a step as integers, plus a display name, tooltip, unit and
/// the visible and enable flags. Each setter stores its value as given, without comparing it with
/// any other property.
/// </summary>
internal sealed class ParameterDescriptor9
{
	string _type;
	/// <summary>
	/// Integer fields start at 0 and both flags at false, so a new instance is hidden and disabled
	/// until they are set; the string fields start as null.
	/// </summary>
	int _currentvalue = 0;
	int _defaultvalue = 0;
	int _maxvalue = 0;
	int _minvalue = 0;
	int _maxalarmvalue = 0;
	int _minalarmvalue = 0;
	int _stepvalue = 0;
	string _tooltip;
	string _showname;
	string _unit;
	bool _visible = false;
	bool _enable = false;

	public string type
	{
		get { return _type; }
		set { _type = value; }
	}

	public int currentvalue
	{
		get { return _currentvalue; }
		set { _currentvalue = value; }
	}
	public int defaultvalue
	{
		get { return _defaultvalue; }
		set { _defaultvalue = value; }
	}

	public int maxvalue
	{
		get { return _maxvalue; }
		set { _maxvalue = value; }
	}

	public int minvalue
	{
		get { return _minvalue; }
		set { _minvalue = value; }
	}

	public int maxalarmvalue
	{
		get { return _maxalarmvalue; }
		set { _maxalarmvalue = value; }
	}

	public int minalarmvalue
	{
		get { return _minalarmvalue; }
		set { _minalarmvalue = value; }
	}

	public int stepvalue
	{
		get { return _stepvalue; }
		set { _stepvalue = value; }
	}

	public string tooltip
	{
		get { return _tooltip; }
		set { _tooltip = value; }
	}

	public string showname
	{
		get { return _showname; }
		set { _showname = value; }
	}
	public string unit
	{
		get { return _unit; }
		set { _unit = value; }
	}

	public bool visible
	{
		get { return _visible; }
		set { _visible = value; }
	}

	public bool enable
	{
		get { return _enable; }
		set { _enable = value; }
	}
}
