/// <summary>
/// Holds one numeric setting with its current and default value, lower and upper limits, lower and
/// upper alarm limits, step, number of decimals, unit, display name, tooltip and a type name,
/// together with flags for enabled and visible. Each lowercase property reads and writes one
/// private field and does nothing else. No check keeps the current value within the limits or the
/// alarm limits ordered between them, so any caller that needs these rules must apply them itself.
/// The @ prefix lets the property be named decimal, which is a C# keyword.
/// </summary>
internal sealed class NumericParameter10
{
    private string typeName;

    private double currentValue;

    private double defaultValue;

    private double maxValue;

    private double minValue;

    private double maxAlarmValue;

    private double minAlarmValue;

    private double stepValue;

    private string tooltipText;

    private string displayName;

    private string unitText;

    private int decimals;

    private bool isEnabled;

    private bool isVisible;

    public string tooltip
    {
        get => tooltipText;
        set => tooltipText = value;
    }

    public string showname
    {
        get => displayName;
        set => displayName = value;
    }

    public string unit
    {
        get => unitText;
        set => unitText = value;
    }

    public bool enable
    {
        get => isEnabled;
        set => isEnabled = value;
    }

    public string type
    {
        get => typeName;
        set => typeName = value;
    }

    public double currentvalue
    {
        get => currentValue;
        set => currentValue = value;
    }

    public double defaultvalue
    {
        get => defaultValue;
        set => defaultValue = value;
    }

    public double maxvalue
    {
        get => maxValue;
        set => maxValue = value;
    }

    public double minvalue
    {
        get => minValue;
        set => minValue = value;
    }

    public double maxalarmvalue
    {
        get => maxAlarmValue;
        set => maxAlarmValue = value;
    }

    public double minalarmvalue
    {
        get => minAlarmValue;
        set => minAlarmValue = value;
    }

    public double stepvalue
    {
        get => stepValue;
        set => stepValue = value;
    }

    public int @decimal
    {
        get => decimals;
        set => decimals = value;
    }

    public bool visible
    {
        get => isVisible;
        set => isVisible = value;
    }
}
