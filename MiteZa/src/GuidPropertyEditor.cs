/*
 * Converts a bound property between text and Guid: SetBoundValue parses text and assigns the Guid,
 * and GetBoundValue renders the current value prefixed with the source name.
 */
using System;
using System.Reflection;

internal sealed class GuidPropertyEditor : PropertyBindingAttribute
{
  public GuidPropertyEditor(string sourceName, string targetName) : base(sourceName, targetName)
  {
  }

  public override bool SetBoundValue(
    object component,
    PropertyInfo propertyInfo,
    string text)
  {
    Guid result = Guid.Empty;
    if (Guid.TryParse(text, out result))
    {
      propertyInfo.SetValue(component, (object) result);
      return true;
    }
    // On unparsable text the property keeps its old value; a headless message naming the source
    // and the text is written instead.
    AppBootstrap.WriteHeadlessLine(string.Format(StringPool.GetString(313724382), (object) this.SourceName, (object) text));
    return false;
  }

  public override string GetBoundValue(
    object component,
    PropertyInfo propertyInfo)
  {
    object obj = propertyInfo.GetValue(component);
    return obj == null ? StringPool.GetString(313724110) : this.SourceName + StringPool.GetString(313782700) + obj.ToString();
  }
}
