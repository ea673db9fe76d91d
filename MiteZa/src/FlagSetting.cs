/// <summary>
/// Holds one on/off setting: its current and default values, a type string, tooltip text, a display
/// name, and flags for whether it is visible and enabled. Each property only reads or writes its
/// own backing field, with no checks, defaults beyond false and null, or change notification.
/// </summary>
internal sealed class FlagSetting
{
	private string typeName;

	private bool current;

	private bool defaultValue;

	private string tooltipText;

	private string displayName;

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

	public bool currentvalue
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
