/// <summary>
/// Settings-property attribute that adds to the base name, description, container and format an
/// integer minimum and maximum, a priority taken from the order argument, a unit and a category;
/// the constructor sets each once and the properties are plain read/write with no range checks.
/// </summary>
internal sealed class LayerInfo2 : SettingsPropertyAttribute
{
	private int minValue;

	private int maxValue;

	private int priority;

	private string unit;

	private string category;

	public int MinValue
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

	public int MaxValue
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

	public int Priority
	{
		get
		{
			return priority;
		}
		set
		{
			priority = value;
		}
	}

	public string Unit
	{
		get
		{
			return unit;
		}
		set
		{
			unit = value;
		}
	}

	public string Category
	{
		get
		{
			return category;
		}
		set
		{
			category = value;
		}
	}

	public LayerInfo2(string name, string description, ItemContainer container, SettingsFormat format, int minimum, int maximum, int order, string unitName, string categoryName)
		: base(name, description, container, format)
	{
		MinValue = minimum;
		MaxValue = maximum;
		Priority = order;
		Unit = unitName;
		Category = categoryName;
	}
}
