/// <summary>
/// Data holder for one numeric setting: current and default values, range, alarm thresholds, step,
/// decimal count, display text, unit, and visibility and enable flags. Nothing here checks that
/// these values agree with each other.
/// </summary>
internal sealed class ParameterDescriptor11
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
