/// <summary>
/// Holds one boolean setting as plain data: a current and a default value, a type string, tooltip
/// and display-name text, and visible and enabled flags. Each property reads or writes its backing
/// field directly with no checks, so nothing keeps currentvalue and defaultvalue in step.
/// </summary>
internal sealed class FlagSetting2
{
	private string typeName;

	private bool currentValue;

	private bool defaultValue;

	private string toolTip;

	private string showName;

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
