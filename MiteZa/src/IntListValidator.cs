/*
 * Reads a property value from text as a list of integers split on PairSeparator, stored through
 * reflection. An empty result or any token int.TryParse rejects writes a headless message with a
 * format hint and returns false without assigning. GetBoundValue does not echo the list: it
 * returns a fixed pool string when the property is null, otherwise the source name followed by the
 * hint.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
internal sealed class IntListValidator : PropertyBindingAttribute
{
    public IntListValidator(string sourceName, string targetName) : base(sourceName, targetName)
    {
    }

    public override bool SetBoundValue(object target, PropertyInfo property, string text)
    {
        // RemoveEmptyEntries drops empty pieces, so text made only of separators yields zero
        // tokens and is rejected below.
        string[] floors = text.Split(new[] { PairSeparator }, StringSplitOptions.RemoveEmptyEntries);
        if (floors.Length == 0)
        {
            AppBootstrap.WriteHeadlessLine(string.Format(StringPool.GetString(313724497), (SourceName), text, GetFormatHint()));
            return false;
        }
        List<int> floorList = new List<int>();
        foreach (var floor in floors)
        {
            // The first bad token stops parsing, so no partial list is ever assigned.
            if (int.TryParse(floor, out int val))
                floorList.Add(val);
            else
            {
                // The bad token goes through EscapeFormat before being joined into the format
                // string passed to string.Format.
                AppBootstrap.WriteHeadlessLine(string.Format(StringPool.GetString(313724749) + EscapeFormat(floor) + StringPool.GetString(313724553), (SourceName), text, GetFormatHint()));
                return false;
            }
        }
        property.SetValue(target, floorList);
        return true;
    }
    private string GetFormatHint()
    {
        return string.Format(StringPool.GetString(313724916), PairSeparator);
    }
    public override string GetBoundValue(object target, PropertyInfo property)
    {
        if (property.GetValue(target) is null)
        {
            return StringPool.GetString(313724110);
        }
        else
        {
            return SourceName + StringPool.GetString(313782700) + GetFormatHint();
        }
    }
}
