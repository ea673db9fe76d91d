/// <summary>
/// Holds one numeric setting as plain data: current and default values, a min/max range, min/max
/// alarm limits, a step, a decimal count, and type, tooltip, display-name, unit, visible and
/// enabled fields. Each property passes straight through to its backing field.
/// </summary>
internal sealed class NumericSetting4
{
	private string typeName;

	private double currentValue;

	private double defaultValue;

	/// <summary>
	/// No setter clamps currentValue to minValue..maxValue or checks the alarm limits or step
	/// against that range, so whatever is assigned is stored as it is.
	/// </summary>
	private double maxValue;

	private double minValue;

	private double maxAlarmValue;

	private double minAlarmValue;

	private double stepValue;

	private int decimals;

	private string toolTip;

	private string showName;

	private string unitName;

	private bool isVisible;

	private bool isEnabled;

	public string type
	{
		get
		{
			return typeName;
		}
		set
		{
			typeName = value;
		}
	}

	public double currentvalue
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

	public double defaultvalue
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

	public double maxvalue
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

	public double minvalue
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

	public double maxalarmvalue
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

	public double minalarmvalue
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

	public double stepvalue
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

	public int @decimal
	{
		get
		{
			return decimals;
		}
		set
		{
			decimals = value;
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

	public string unit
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
