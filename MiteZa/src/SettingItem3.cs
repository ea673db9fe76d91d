/*
 * Holds one setting with an integer current and default value, a type string, tooltip, display
 * name, visible and enabled flags, and two string lists, one shown to the user and one of values.
 * Each property only reads or writes its own field.
 */
using System.Collections.Generic;

internal sealed class SettingItem3
{
	private string typeName;

	private int current;

	private int defaultValue;

	private string tooltipText;

	private string displayName;

	private bool isVisible;

	private bool isEnabled;

	private System.Collections.Generic.List<string> displayList;

	private System.Collections.Generic.List<string> values;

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

	/// <summary>
	/// Nothing here checks that this list and valuelist line up or that currentvalue falls within
	/// them.
	/// </summary>
	public List<string> showlist
	{
		get
		{
			return displayList;
		}
		set
		{
			displayList = value;
		}
	}

	public List<string> valuelist
	{
		get
		{
			return values;
		}
		set
		{
			values = value;
		}
	}
}
