/// <summary>
/// Holds one parameter's settings as plain get/set properties: a type string; current and default
/// values; min and max values; min and max alarm values; a step; a decimal-place count; a tooltip;
/// a display name; a unit; and visible and enable flags. Every setter stores its value unchanged
/// and every getter returns the stored field. No property checks or links its value to the others.
/// Nothing keeps currentvalue between minvalue and maxvalue, orders the alarm values, or makes
/// stepvalue agree with the decimal count; any such rule must be applied by the code that fills or
/// reads these settings.
/// </summary>
internal sealed class ParameterSettings2
{
	private string _type;

	private double _currentValue;

	private double _defaultValue;

	private double _maxValue;

	private double _minValue;

	private double _maxAlarmValue;

	private double _minAlarmValue;

	private double _stepValue;

	private int _decimalPlaces;

	private string _tooltip;

	private string _showName;

	private string _unit;

	private bool _visible;

	private bool _enable;

	public string Type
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

	public double currentvalue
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

	public double defaultvalue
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

	public double maxvalue
	{
		get
		{
			return _maxValue;
		}
		set
		{
			_maxValue = value;
		}
	}

	public double minvalue
	{
		get
		{
			return _minValue;
		}
		set
		{
			_minValue = value;
		}
	}

	public double maxalarmvalue
	{
		get
		{
			return _maxAlarmValue;
		}
		set
		{
			_maxAlarmValue = value;
		}
	}

	public double minalarmvalue
	{
		get
		{
			return _minAlarmValue;
		}
		set
		{
			_minAlarmValue = value;
		}
	}

	public double stepvalue
	{
		get
		{
			return _stepValue;
		}
		set
		{
			_stepValue = value;
		}
	}

	public int @decimal
	{
		get
		{
			return _decimalPlaces;
		}
		set
		{
			_decimalPlaces = value;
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

	public string Unit
	{
		get
		{
			return _unit;
		}
		set
		{
			_unit = value;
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
