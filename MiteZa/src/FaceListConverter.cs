/*
 * Binds a separator-delimited string to a list-of-vectors property and back. SetBoundValue splits
 * the text on the pair separator and parses every piece as a Vector32. It assigns a new list only
 * when all pieces parse, and reports failures to the headless output. GetFormatHint builds the
 * usage hint that both the error messages and GetBoundValue use.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

internal sealed class FaceListConverter : PropertyBindingAttribute
{
    public FaceListConverter(string sourceName, string targetName) : base(sourceName, targetName)
    {
    }

    public override bool SetBoundValue(object target, PropertyInfo property, string value)
    {
        // RemoveEmptyEntries drops blanks left by doubled or trailing separators, so input made
        // only of separators falls into the empty case below.
        string[] array = value.Split(new[] { PropertyBindingAttribute.PairSeparator }, StringSplitOptions.RemoveEmptyEntries);
        if (array.Length == 0)
        {
            AppBootstrap.WriteHeadlessLine(string.Format(StringPool.GetString(313723186), SourceName, value, this.GetFormatHint()));
            return false;
        }
        List<Vector32> list = new List<Vector32>();
        int i = 0;
        while (i < array.Length)
        {
            Vector32 item;
            if (Vector32.TryParse(array[i], out item))
            {
                list.Add(item);
                i++;
                continue;
            }
            // The first entry that fails to parse stops the loop and the property keeps its old
            // value. The bad entry is escaped before it is spliced into the format string.
            AppBootstrap.WriteHeadlessLine(string.Format(StringPool.GetString(313723331) + EscapeFormat(array[i]) + StringPool.GetString(313724553), SourceName, value, this.GetFormatHint()));
            return false;
        }
        property.SetValue(target, list);
        return true;
    }
    private string GetFormatHint()
    {
        return string.Format(StringPool.GetString(313723225), PropertyBindingAttribute.ItemSeparator, PropertyBindingAttribute.PairSeparator);
    }
    public override string GetBoundValue(object target, PropertyInfo property)
    {
        string result;
        // Only a null property value gives the fixed pooled text; otherwise the result is the
        // source name plus the format hint, not the list contents.
        if (property.GetValue(target) == null)
        {
            result = StringPool.GetString(313724110);
        }
        else
        {
            result = SourceName + StringPool.GetString(313782700) + this.GetFormatHint();
        }
        return result;
    }
}
