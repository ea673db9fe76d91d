/*
 * Holds one integer parameter's description as plain properties: current and default values,
 * minimum and maximum, alarm bounds, step, type name, tooltip, display name, unit and
 * visible/enabled flags. No setter validates or clamps, so an ordering such as minvalue <=
 * currentvalue <= maxvalue is left to the callers.
 */
using System.Runtime.CompilerServices;

internal sealed class ParameterDescriptor4
{
    private string typeName;
    private int currentValue;
    private int defaultValue;
    private int maxValue;
    private int minValue;
    private int maxAlarmValue;
    private int minAlarmValue;
    private int stepValue;
    private string toolTip;
    private string showName;
    private string unitName;
    private bool isVisible;
    private bool isEnabled;

    public string Type
    {
        get { return typeName; }
        set { typeName = value; }
    }

    /// <summary>
    /// Stores any int as given. Nothing here keeps it within minvalue..maxvalue or on a multiple of
    /// stepvalue.
    /// </summary>
    public int currentvalue
    {
        get { return currentValue; }
        set { currentValue = value; }
    }

    public int defaultvalue
    {
        get { return defaultValue; }
        set { defaultValue = value; }
    }

    public int maxvalue
    {
        get { return maxValue; }
        set { maxValue = value; }
    }

    public int minvalue
    {
        get { return minValue; }
        set { minValue = value; }
    }

    /// <summary>
    /// The alarm bounds are separate fields from minvalue and maxvalue, and nothing here relates
    /// them.
    /// </summary>
    public int maxalarmvalue
    {
        get { return maxAlarmValue; }
        set { maxAlarmValue = value; }
    }

    public int minalarmvalue
    {
        get { return minAlarmValue; }
        set { minAlarmValue = value; }
    }

    public int stepvalue
    {
        get { return stepValue; }
        set { stepValue = value; }
    }

    public string tooltip
    {
        get { return toolTip; }
        set { toolTip = value; }
    }

    public string showname
    {
        get { return showName; }
        set { showName = value; }
    }

    public string Unit
    {
        get { return unitName; }
        set { unitName = value; }
    }

    public bool visible
    {
        get { return isVisible; }
        set { isVisible = value; }
    }

    public bool enable
    {
        get { return isEnabled; }
        set { isEnabled = value; }
    }
}
