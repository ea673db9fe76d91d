/// <summary>
/// Settings property attribute for a number edited with a spin box: the decimals shown, the
/// inclusive range, the step of one click and the unit text.
/// </summary>
internal class FloatRangeAttribute : SettingsPropertyAttribute
{
    private int decimals;

    private double minValue;

    private double maxValue;

    private double step;

    private string unit;

    public FloatRangeAttribute(string name, string description, ItemContainer container, SettingsFormat format, int decimals, double minimum, double maximum, double step, string unit)
        : base(name, description, container, format)
    {
        Decimals = decimals;
        MinValue = minimum;
        MaxValue = maximum;
        Step = step;
        Unit = unit;
    }

    public int Decimals
    {
        get { return decimals; }
        set { decimals = value; }
    }

    public double MinValue
    {
        get { return minValue; }
        set { minValue = value; }
    }

    public double MaxValue
    {
        get { return maxValue; }
        set { maxValue = value; }
    }

    public double Step
    {
        get { return step; }
        set { step = value; }
    }

    public string Unit
    {
        get { return unit; }
        set { unit = value; }
    }
}

/// <summary>
/// The io2 name of FloatRangeAttribute; IsDependent is its name for IsAdvanced.
/// </summary>
internal sealed class FFloatAttribute : FloatRangeAttribute
{
    public FFloatAttribute(string name, string description, ItemContainer container, SettingsFormat format, int decimals, double minimum, double maximum, double step, string unit)
        : base(name, description, container, format, decimals, minimum, maximum, step, unit)
    {
    }

    public bool IsDependent
    {
        get { return IsAdvanced; }
        set { IsAdvanced = value; }
    }
}

/// <summary>
/// The io2 name of FloatRangeAttribute; Indented is its name for IsAdvanced.
/// </summary>
internal sealed class FNumberInspectableAttribute : FloatRangeAttribute
{
    public FNumberInspectableAttribute(string name, string description, ItemContainer container, SettingsFormat format, int decimals, double minimum, double maximum, double step, string unit)
        : base(name, description, container, format, decimals, minimum, maximum, step, unit)
    {
    }

    public bool Indented
    {
        get { return IsAdvanced; }
        set { IsAdvanced = value; }
    }
}
