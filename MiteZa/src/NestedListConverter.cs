/*
 * Parses a string into a list of Vector2 lists for a bound property. The value is split on
 * KeySeparator into groups and each group on PairSeparator into items, and every item goes through
 * Vector2.TryParse. For example, two groups of three parsable items give a list of two lists of
 * three. Any empty split or unparsable item writes a headless message with the format hint and
 * returns false.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

internal sealed class NestedListConverter : PropertyBindingAttribute
{
    public NestedListConverter(string sourceName, string targetName) : base(sourceName, targetName)
    {
    }

    public override bool SetBoundValue(object target, PropertyInfo property, string value)
    {
        var list = new List<List<Vector2>>();
        // RemoveEmptyEntries means a value made only of separators, or an empty value, yields zero
        // groups and takes the error path.
        var array = value.Split(new[] { KeySeparator }, StringSplitOptions.RemoveEmptyEntries);
        if (array.Length == 0)
        {
            AppBootstrap.WriteHeadlessLine(string.Format(StringPool.GetString(313724897), SourceName, value, GetFormatHint()));

            return false;
        }

        foreach (var text2 in array)
        {
            var array2 = text2.Split(new[] { PairSeparator }, StringSplitOptions.RemoveEmptyEntries);
            if (array2.Length == 0)
            {
                AppBootstrap.WriteHeadlessLine(string.Format(StringPool.GetString(313722978), SourceName, value, GetFormatHint()));

                return false;
            }

            var list2 = new List<Vector2>();
            foreach (var text3 in array2)
                if (Vector2.TryParse(text3, out var item))
                {
                    list2.Add(item);
                }
                else
                {
                    // The offending text goes through EscapeFormat because it is spliced into the
                    // format string itself rather than passed as a format argument.
                    AppBootstrap.WriteHeadlessLine(string.Format(StringPool.GetString(313723123) + EscapeFormat(text3) + StringPool.GetString(313724553), SourceName, value, GetFormatHint()));

                    return false;
                }

            list.Add(list2);
        }

        // The property is set only after every group has parsed, so any failure leaves the
        // target's existing value untouched.
        property.SetValue(target, list);
        return true;
    }

    private string GetFormatHint()
    {
        return string.Format(StringPool.GetString(313723030), ItemSeparator, PairSeparator, KeySeparator);
    }

    public override string GetBoundValue(object target, PropertyInfo property)
    {
        // A non-null value is reported as the source name plus the format hint rather than its
        // contents; a null value returns a fixed pooled string.
        if (property.GetValue(target) != null) return SourceName + StringPool.GetString(313782700) + GetFormatHint();

        return StringPool.GetString(313724110);
    }
}
