/// <summary>
/// Property bag for one adjustable numeric parameter: current and default values, limits and alarm
/// limits, step, decimal places, display texts, and visibility and enable flags. Nothing here
/// enforces that the values lie between the limits.
/// </summary>
internal sealed class ParameterSettings
{
	public string type { get; set; }

	public double currentvalue { get; set; }

	public double defaultvalue { get; set; }

	public double maxvalue { get; set; }

	public double minvalue { get; set; }

	public double maxalarmvalue { get; set; }

	public double minalarmvalue { get; set; }

	public double stepvalue { get; set; }

	public int @decimal { get; set; }

	public string tooltip { get; set; }

	public string showname { get; set; }

	public string unit { get; set; }

	public bool visible { get; set; }

	public bool enable { get; set; }
}

/// <summary>
/// Has the same properties as ParameterSettings, with no conversion between the two here.
/// </summary>
internal sealed class ParameterSettingsDraft
{
	public string type { get; set; }

	public double currentvalue { get; set; }

	public double defaultvalue { get; set; }

	public double maxvalue { get; set; }

	public double minvalue { get; set; }

	public double maxalarmvalue { get; set; }

	public double minalarmvalue { get; set; }

	public double stepvalue { get; set; }

	public int @decimal { get; set; }

	public string tooltip { get; set; }

	public string showname { get; set; }

	public string unit { get; set; }

	public bool visible { get; set; }

	public bool enable { get; set; }
}
