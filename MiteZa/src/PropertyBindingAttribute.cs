using System;
using System.Reflection;

/// <summary>
/// Subclasses convert a property to and from text; SetBoundValue returns whether the value was
/// applied.
/// </summary>
internal abstract class PropertyBindingAttribute : Attribute
{
    public abstract bool SetBoundValue(object target, PropertyInfo property, string value);
    public abstract string GetBoundValue(object target, PropertyInfo property);
    public PropertyBindingAttribute(string sourceName, string targetName)
    {
        SourceName = sourceName;
        TargetName = targetName;
    }
    /// <summary>
    /// Shared mutable separators for the text form; changing them affects every binding.
    /// </summary>
    public static char PairSeparator = ';';
    public static char ItemSeparator = ',';
    public static char KeySeparator = '#';

    public string SourceName { get; set; }
    public string TargetName { get; set; }

    /// <summary>
    /// Doubles the braces of entered text that goes into a format string, so "{1}" is written as
    /// it was typed instead of being read as a placeholder.
    /// </summary>
    protected static string EscapeFormat(string text)
    {
        return text.Replace("{", "{{").Replace("}", "}}");
    }
}
