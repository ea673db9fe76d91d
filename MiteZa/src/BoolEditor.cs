/*
 * Binds a boolean property through reflection. SetBoundValue parses text into the property, and
 * GetBoundValue renders the stored value after the source name.
 */
using System.Reflection;

internal sealed class BoolEditor : PropertyBindingAttribute
{
    public BoolEditor(string sourceName, string targetName) : base(sourceName, targetName)
    {
    }

    public override bool SetBoundValue(object target, PropertyInfo property, string text)
    {
        bool value = false;
        // bool.TryParse accepts only "true" or "false", ignoring case and surrounding spaces. Any
        // other text is reported as a headless line and leaves the property unchanged.
        if (!bool.TryParse(text, out value))
        {
            AppBootstrap.WriteHeadlessLine(string.Format(StringPool.GetString(313723929), SourceName, text));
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
