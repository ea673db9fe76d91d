/// <summary>
/// Holds the same members as ParameterDescription, with the same names and types: a numeric
/// parameter's values, limits, alarm bounds, step and decimals, plus label, tooltip, unit and
/// flags. Nothing is validated.
/// </summary>
internal sealed class ParameterSettings5
{
    public string ParameterType { get; set; }
    public double currentvalue { get; set; }
    public double defaultvalue { get; set; }
    public double maxvalue { get; set; }
    public double minvalue { get; set; }
    public double maxalarmvalue { get; set; }
    public double minalarmvalue { get; set; }
    public double stepvalue { get; set; }
    public int @decimal{ get; set; }
    public string tooltip { get; set; }
    public string showname { get; set; }
    public string Unit { get; set; }
    public bool visible { get; set; }
    public bool enable { get; set; }
}
