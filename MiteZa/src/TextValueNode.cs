/*
 * Config entry holding plain text; formatting returns it unchanged and it adds no numeric values.
 */
using System.Collections.Generic;
using System.Globalization;

internal sealed class TextValueNode : ConfigEntry
{
  private string text;

  public TextValueNode(string key, string value) : base(key)
  {
    SetValue(value);
    SetCaption(StringPool.GetString(313731417));
  }

  public string GetValue()
  {
    return text;
  }

  public void SetValue(string value)
  {
    text = value;
  }

  public override string FormatValue(string format, CultureInfo culture)
  {
    return GetValue();
  }

  public override void CollectValues(List<string> names, List<double> values)
  {
  }

  /// <summary>
  /// Only an entry with the same key and exact runtime type matches, and a match also copies the
  /// other entry's text into this one.
  /// </summary>
  public override bool IsCompatibleWith(ConfigEntry other)
  {
    if (!other.GetKey().Equals(GetKey()))
      return false;
    if (!other.GetType().Equals(GetType()))
      return false;
    SetValue(((TextValueNode)other).GetValue());
    return true;
  }
}
