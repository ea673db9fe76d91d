using System.Reflection;

/// <summary>
/// Whole-number counterpart of FloatOption: parses text, enforces an inclusive min to max range
/// and writes the value back via reflection. The last attribute argument is kept as given; no
/// reader of the attribute uses it.
/// </summary>
internal sealed class IntRangeAttribute : PropertyBindingAttribute
{
    public IntRangeAttribute(string name, string displayName, int min, int max, int step, string unitName, bool option) : base(name, displayName)
    {
        MinValue = min;
        MaxValue = max;
        StepValue = step;
        Unit = unitName;
        Option = option;
    }

    public int MinValue { get; set; }

    public int MaxValue { get; set; }

    public int StepValue { get; set; }

    public string Unit { get; set; }

    public bool Option { get; set; }

    public override bool SetBoundValue(object target, PropertyInfo property, string text)
    {
        int value = 0;
        if (!int.TryParse(text, out value))
        {
            AppBootstrap.WriteHeadlessLine(string.Format(StringPool.GetString(313724258), SourceName, text));
            return false;
        }

        if (value < MinValue || value > MaxValue)
        {
            AppBootstrap.WriteHeadlessLine(string.Format(StringPool.GetString(313724189), SourceName, text, MinValue, MaxValue));
            return false;
        }

        property.SetValue(target, value);
        return true;
    }

    public override string GetBoundValue(object target, PropertyInfo property)
    {
        object value = property.GetValue(target);
        if (value == null)
        {
            return StringPool.GetString(313724110);
        }
        return SourceName + StringPool.GetString(313782700) + value.ToString();
    }
}
