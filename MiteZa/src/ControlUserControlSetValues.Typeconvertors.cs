/*
 * Turns a text value into a List of Vector2 and assigns it to a reflected property. The text is
 * split on PairSeparator with empty pieces dropped. If the text is empty or any piece fails
 * Vector2.TryParse, a message goes to headless output and nothing is assigned.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

internal sealed class ListPropertyEditor : PropertyBindingAttribute
{
    public ListPropertyEditor(string sourceName, string targetName) : base(sourceName, targetName)
    {
    }

    public override bool SetBoundValue(object a, PropertyInfo d, string o)
    {
        string[] array = o.Split(new[] { PropertyBindingAttribute.PairSeparator }, StringSplitOptions.RemoveEmptyEntries);

        // Text that is empty or holds only separators is rejected here and leaves the property as
        // it was.
        if (array.Length == 0)
        {
            AppBootstrap.WriteHeadlessLine(string.Format(StringPool.GetString(313722978), SourceName, o, GetFormatDescription()));
            return false;
        }

        List<Vector2> list = new List<Vector2>();
        foreach (string text in array)
        {
            Vector2 item;
            if (Vector2.TryParse(text, out item))
            {
                list.Add(item);
                continue;
            }

            // The failing piece is passed through EscapeFormat because it is joined into the
            // format string itself, so braces in it cannot break string.Format.
            AppBootstrap.WriteHeadlessLine(string.Format(StringPool.GetString(313723123) + EscapeFormat(text) + StringPool.GetString(313724553), SourceName, o, GetFormatDescription()));
            return false;
        }

        d.SetValue(a, list);
        return true;
    }

    private string GetFormatDescription()
    {
        return string.Format(StringPool.GetString(313723225), PropertyBindingAttribute.ItemSeparator, PropertyBindingAttribute.PairSeparator);
    }


    public override string GetBoundValue(object a, PropertyInfo d)
    {
        // Returns a pooled string when the property is null; otherwise it returns a name and
        // format text, not the list items.
        if (d.GetValue(a) == null) return StringPool.GetString(313724110);
        return SourceName + (StringPool.GetString(313782700)) + this.GetFormatDescription();
    }
}
