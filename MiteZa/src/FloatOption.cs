/*
 * Describes a float setting with a minimum, maximum, step and unit, and moves its value between
 * text and a property reached by reflection. SetBoundValue parses the text and rejects non-numbers
 * and out-of-range values with a headless message. Only after both checks pass does it assign the
 * property. GetBoundValue reads the property back as SourceName, a separator and the formatted
 * number.
 */
using System.Runtime.CompilerServices;

internal sealed class FloatOption : PropertyBindingAttribute
{
    private float minValue;
    private float maxValue;
    private float stepValue;
    private string unit;

    public FloatOption(string name, string displayName, float min, float max, float step, string unitName) : base(name, displayName)
    {
        MinValue = min;
        MaxValue = max;
        StepValue = step;
        Unit = unitName;
    }

    public float MinValue
    {
        get { return minValue; }
        set { minValue = value; }
    }

    public float MaxValue
    {
        get { return maxValue; }
        set { maxValue = value; }
    }

    public float StepValue
    {
        get { return stepValue; }
        set { stepValue = value; }
    }

    public string Unit
    {
        get { return unit; }
        set { unit = value; }
    }

    /// <summary>
    /// Parses with float.TryParse under the current culture. StepValue is not applied here, so any
    /// parsed value inside the range is accepted.
    /// </summary>
    public override bool SetBoundValue(object target, System.Reflection.PropertyInfo property, string text)
    {
        float value = 0f;
        if (!float.TryParse(text, out value))
        {
            AppBootstrap.WriteHeadlessLine(string.Format(StringPool.GetString(313724258), SourceName, text));
            return false;
        }

        // Both bounds are inclusive. With MinValue 0 and MaxValue 10, "10" is assigned, while
        // "10.5" is rejected with both bounds in the message.
        if (value < MinValue || value > MaxValue)
        {
            AppBootstrap.WriteHeadlessLine(
                string.Format(
                    StringPool.GetString(313724189),
                    SourceName,
                    text,
                    MinValue,
                    MaxValue));

            return false;
        }

        property.SetValue(target, value);
        return true;
    }

    public override string GetBoundValue(object target, System.Reflection.PropertyInfo property)
    {
        object value = property.GetValue(target);
        if (value == null) return StringPool.GetString(313724110);

        // The property must hold a float, because this cast unboxes the stored value. A null
        // property value returns a fixed pooled string before this point.
        float num = (float)value;

        return SourceName
            + StringPool.GetString(313782700) + num.ToString(StringPool.GetString(313762683));
    }
}
