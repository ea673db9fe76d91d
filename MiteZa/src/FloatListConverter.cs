/*
 * Converts between a List<float> property and a text of numbers split by PairSeparator, for
 * reflection-based binding. SetBoundValue reports any problem through WriteHeadlessLine, with a
 * message that includes FormatHint's text, and then returns false. GetBoundValue returns the
 * source name and the hint rather than the numbers themselves.
 */
using System;
using System.Collections.Generic;

internal sealed class FloatListConverter : PropertyBindingAttribute
{
    public FloatListConverter(string sourceName, string targetName) : base(sourceName, targetName)
    {
    }

    public override bool SetBoundValue( object target,          System.Reflection.PropertyInfo property,          string text)
    {
        // Empty entries are dropped, so doubled or trailing separators are ignored, and a text
        // made only of separators ends up with no parts at all.
        string[] parts = text.Split(new[] { PairSeparator }, System.
        StringSplitOptions.
        RemoveEmptyEntries);

        if ((parts.Length == 0))
        {
            AppBootstrap.WriteHeadlessLine(
            string.Format(
            StringPool.GetString(313724497) , SourceName , text , FormatHint()));

            return false;
        }

        System.Collections.Generic.List<float>
        values = new();

        foreach (string part in parts)
        {
            // The float.TryParse overload without a format provider parses with the current
            // culture.
            if (float.TryParse(part, out float
                value))
            {
                values.Add(value);
            }
            else
            {
                    AppBootstrap.WriteHeadlessLine(string.Format(
                    StringPool.GetString(313724640) + part
                    + StringPool.GetString(313724553) ,
                    SourceName , text , FormatHint()));

                // Returning on the first unparsable part leaves the property unchanged; any values
                // parsed before it are discarded.
                return false;
            }
        }

        property.SetValue(target, values);
        return true;
    }

    private string FormatHint()
    {
        return string.Format(StringPool.GetString(313724779),       PairSeparator);
    }

    public override string GetBoundValue( object target, System.Reflection.PropertyInfo property)
    {
        if (property.GetValue(target) == null)
        {
            return StringPool.GetString(313724110);
        }

        return (SourceName + StringPool.GetString(313782700)) + FormatHint();
    }
}
