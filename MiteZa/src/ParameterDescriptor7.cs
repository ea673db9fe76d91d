/// <summary>
/// Holds one parameter's settings as plain get/set properties over private fields. These cover a
/// type string, current and default values, a min/max range, min/max alarm limits, a step, display
/// texts for tooltip, shown name and unit, and visible and enabled flags. No setter checks or
/// clamps anything, so a current value outside min and max, or a min above max, is stored exactly
/// as given.
/// </summary>
internal sealed class ParameterDescriptor7
{
	private string parameterType;

	private int currentValue;

	private int defaultValue;

	private int maxValue;

	private int minValue;

	/// <summary>
	/// The alarm limits are separate from minValue and maxValue, and nothing in this class ties one
	/// pair to the other.
	/// </summary>
	private int maxAlarmValue;

	private int minAlarmValue;

	private int stepValue;

	private string toolTip;

	private string showName;

	private string unitName;

	private bool isVisible;

	private bool isEnabled;

	public string ParameterType
	{
		get
		{
			return parameterType;
		}
		set
		{
			parameterType = value;
		}
	}

	public int currentvalue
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

	public int defaultvalue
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

	public int maxvalue
	{
		get
		{
			return maxValue;
		}
		set
		{
			maxValue = value;
		}
	}

	public int minvalue
	{
		get
		{
			return minValue;
		}
		set
		{
			minValue = value;
		}
	}

	public int maxalarmvalue
	{
		get
		{
			return maxAlarmValue;
		}
		set
		{
			maxAlarmValue = value;
		}
	}

	public int minalarmvalue
	{
		get
		{
			return minAlarmValue;
		}
		set
		{
			minAlarmValue = value;
		}
	}

	public int stepvalue
	{
		get
		{
			return stepValue;
		}
		set
		{
			stepValue = value;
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

	public string Unit
	{
		get
		{
			return unitName;
		}
		set
		{
			unitName = value;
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
