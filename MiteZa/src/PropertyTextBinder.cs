/*
 * Binds a property to text: reading yields the source name, a pooled separator and the value's
 * text, and writing stores the raw string.
 */
using System.Reflection;
using System.Text;

internal sealed class PropertyTextBinder : PropertyBindingAttribute
{
	public PropertyTextBinder(string sourceName, string targetName) : base(sourceName, targetName)
	{
	}

	public override string GetBoundValue(object target, PropertyInfo property)
	{
		object value = property.GetValue(target);
		if (value != null)
		{
			return SourceName + StringPool.GetString(313782700) + CoreExtensions.ToStringOrEmpty(value);
		}
		return StringPool.GetString(313724110);
	}

	public override bool SetBoundValue(object target, PropertyInfo property, string text)
	{
		// The text goes in without any conversion, so the property must accept a string, and the
		// method reports success every time.
		property.SetValue(target, text);
		return true;
	}
}
