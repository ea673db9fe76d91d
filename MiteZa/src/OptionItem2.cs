/// <summary>
/// Plain holder for one on/off option: a value type string, its current and default values, tooltip
/// and display name text, and flags for whether it is visible and enabled. Every property reads and
/// writes its field directly, with no checks or change notification, so callers keep these values
/// consistent themselves.
/// </summary>
internal sealed class OptionItem2
{
	private string valueType;

	private bool currentValue;

	private bool defaultValue;

	private string toolTip;

	private string showName;

	private bool isVisible;

	private bool isEnabled;

	public string ValueType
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

	public bool currentvalue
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

	public bool defaultvalue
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
