/// <summary>
/// Holds the description of one numeric setting: current and default value, minimum and maximum,
/// alarm minimum and maximum, step and decimal count, plus tooltip, display name, unit, a free-form
/// type string and visible and enabled flags. Each lowercase property only reads or writes its
/// private backing field, and the decimal property needs the @ escape because decimal is a C#
/// keyword. No setter checks anything, so the current value may lie outside the bounds and the
/// alarm limits need not sit inside them; clamping or rounding is left to callers.
/// </summary>
internal sealed class LayerParameter
{
	private string valueType;

	private double currentValue;

	private double defaultValue;

	private double maxValue;

	private double minValue;

	private double maxAlarmValue;

	private double minAlarmValue;

	private double stepValue;

	private int decimals;

	private string toolTipText;

	private string displayName;

	private string unitText;

	private bool isVisible;

	private bool isEnabled;

	public string type
	{
		get
		{
			return valueType;
		}
		set
		{
			valueType = value;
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
			return toolTipText;
		}
		set
		{
			toolTipText = value;
		}
	}

	public string showname
	{
		get
		{
			return displayName;
		}
		set
		{
			displayName = value;
		}
	}

	public string unit
	{
		get
		{
			return unitText;
		}
		set
		{
			unitText = value;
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
