/*
 * Property bags for a double-valued and an int-valued parameter, each holding current and default
 * values, limits, alarm limits, step, display text, unit and visibility and enabled flags, plus
 * event args carrying a workflow. Nothing here checks that currentvalue lies between minvalue and
 * maxvalue.
 */
using MiteZa.fsettings.workflow;

internal sealed class ValueParameter4
{
    public string DataType { set; get; }
    public double currentvalue { set; get; }
    public double defaultvalue { set; get; }
    public double maxvalue { set; get; }
    public double minvalue { set; get; }
    public double maxalarmvalue { set; get; }
    public double minalarmvalue { set; get; }
    public double stepvalue { set; get; }
    /// <summary>
    /// The @ escapes the C# keyword, so the property is named decimal.
    /// </summary>
    public int @decimal { set; get; }
    public string tooltip { set; get; }
    public string showname { set; get; }
    public string Unit { set; get; }
    public bool visible { set; get; }
    public bool enable { set; get; }
}

/// <summary>
/// Integer counterpart with the same property names, but without the decimal property.
/// </summary>
internal sealed class IntValueParameter
{
    public string DataType { set; get; }
    public int currentvalue { set; get; }
    public int defaultvalue { set; get; }
    public int maxvalue { set; get; }
    public int minvalue { set; get; }
    public int maxalarmvalue { set; get; }
    public int minalarmvalue { set; get; }
    public int stepvalue { set; get; }
    public string tooltip { set; get; }
    public string showname { set; get; }
    public string Unit { set; get; }
    public bool visible { set; get; }
    public bool enable { set; get; }
}

/// <summary>
/// Carries the workflow given at construction in the public Flow field.
/// </summary>
internal sealed class WorkFlowEventArgs : ConnectionBase
{
    public FWorkFlow Flow;

    public WorkFlowEventArgs(FWorkFlow flow)
    {
        Flow = flow;
    }
}
