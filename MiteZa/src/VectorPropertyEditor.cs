/*
 * Parses text into a Vector32 and writes it to a property by reflection. On a parse failure it
 * writes a message with the expected format and returns false, leaving the property unchanged.
 * GetBoundValue returns a fixed pooled string for null, or else the source name with the format
 * hint.
 */
using System;
using System.Reflection;

internal sealed class VectorPropertyEditor : PropertyBindingAttribute
{
    public VectorPropertyEditor(string sourceName, string targetName) : base(sourceName, targetName)
    {
    }

    public override bool SetBoundValue(object target, PropertyInfo property, string text)
    {
        if(!Vector32.TryParse(text,out var parsedValue))
        {
            //Inform the user that there is a problem.
            AppBootstrap.WriteHeadlessLine(String.Format(StringPool.GetString(313723123) + EscapeFormat(text) + StringPool.GetString(313724553), SourceName, text, GetFormatHint()));
            return false;
        }
        property.SetValue(target, parsedValue);
        return true;
    }

    private string GetFormatHint()
    {
        return String.Format(StringPool.GetString(313723494), PropertyBindingAttribute.ItemSeparator);
    }

    public override string? GetBoundValue(object target, PropertyInfo property)
        => property.GetValue(target) == null ? StringPool.GetString(313724110) : SourceName + StringPool.GetString(313782700) + GetFormatHint();

}
