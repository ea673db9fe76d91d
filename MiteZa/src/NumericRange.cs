/// <summary>
/// Holds the settings of a single integer control: current and default value, lower and upper
/// limits, alarm limits, step, unit text, tooltip, display name, visibility and enabled flag. Every
/// setter stores its value exactly as given. Nothing here keeps currentvalue or defaultvalue within
/// minvalue to maxvalue, requires minvalue to be at most maxvalue, keeps the alarm limits inside
/// the range, or rejects a zero or negative stepvalue. None of these relations is checked when the
/// values are read or written here.
/// </summary>
internal sealed class NumericRange
{
	private string kind;

	private int current;

	private int defaultNumber;

	private int maximum;

	private int minimum;

	private int maximumAlarm;

	private int minimumAlarm;

	private int step;

	private string tooltipText;

	private string displayName;

	private string unitText;

	private bool isVisible;

	private bool isEnabled;

	public string Kind
	{
		get
		{
			return kind;
		}
		set
		{
			kind = value;
		}
	}

	public int currentvalue
	{
		get
		{
			return current;
		}
		set
		{
			current = value;
		}
	}

	public int defaultvalue
	{
		get
		{
			return defaultNumber;
		}
		set
		{
			defaultNumber = value;
		}
	}

	public int maxvalue
	{
		get
		{
			return maximum;
		}
		set
		{
			maximum = value;
		}
	}

	public int minvalue
	{
		get
		{
			return minimum;
		}
		set
		{
			minimum = value;
		}
	}

	public int maxalarmvalue
	{
		get
		{
			return maximumAlarm;
		}
		set
		{
			maximumAlarm = value;
		}
	}

	public int minalarmvalue
	{
		get
		{
			return minimumAlarm;
		}
		set
		{
			minimumAlarm = value;
		}
	}

	public int stepvalue
	{
		get
		{
			return step;
		}
		set
		{
			step = value;
		}
	}

	public string tooltip
	{
		get
		{
			return tooltipText;
		}
		set
		{
			tooltipText = value;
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

	public string Unit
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
