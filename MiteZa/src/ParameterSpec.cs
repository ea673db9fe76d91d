/// <summary>
/// A plain data holder describing one parameter: its type, current and default values, range, alarm
/// limits, step, decimal places, tooltip, display name, unit, and visibility and enable flags.
/// </summary>
internal sealed class ParameterSpec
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
