/// <summary>
/// Plain data holder for one numeric setting: a data type, current and default values, hard and
/// alarm limits, a step, a decimal count, a tooltip, a display name, a unit, and visible and enable
/// flags. Every property directly wraps its field with no logic, so nothing enforces min ≤ current
/// ≤ max, ordered alarm limits or a positive step. The decimal property needs the @ prefix because
/// decimal is a C# keyword. A new instance starts with zero numbers, null strings, and visible and
/// enable both false until set.
/// </summary>
internal sealed class NumericParameter12
{
    private string dataType;
    private double currentValue;
    private double defaultValue;
    private double maxValue;
    private double minValue;
    private double maxAlarmValue;
    private double minAlarmValue;
    private double stepValue;
    private int decimalPlaces;
    private string toolTipText;
    private string displayName;
    private string unitName;
    private bool isVisible;
    private bool isEnabled;

    public string DataType
    {
        get => dataType;
        set => dataType = value;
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
        get => decimalPlaces;
        set => decimalPlaces = value;
    }

    public string tooltip
    {
        get => toolTipText;
        set => toolTipText = value;
    }

    public string showname
    {
        get => displayName;
        set => displayName = value;
    }

    public string Unit
    {
        get => unitName;
        set => unitName = value;
    }

    public bool visible
    {
        get => isVisible;
        set => isVisible = value;
    }

    public bool enable
    {
        get => isEnabled;
        set => isEnabled = value;
    }
}
