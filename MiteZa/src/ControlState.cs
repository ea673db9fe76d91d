/// <summary>
/// Holds the settings of a single on/off control: its kind, current and default value, tooltip,
/// display name, visibility and enabled flag. Each property reads or writes its backing field
/// directly with no checks or change notification, and setting currentvalue leaves defaultvalue
/// untouched.
/// </summary>
internal sealed class ControlState
{
	private string kind;

	private bool current;

	private bool defaultState;

	private string tooltipText;

	private string displayName;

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
			return defaultState;
		}
		set
		{
			defaultState = value;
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
