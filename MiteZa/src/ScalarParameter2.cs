/*
 * Float config entry that formats with a culture, adds its key and value to parallel lists, and
 * copies its value from a matching entry.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

internal sealed class ScalarParameter2 : ConfigEntry
{
  private float currentValue;

  public ScalarParameter2(string name, float value)
    : base(name)
  {
    this.SetValue(value);
    this.SetCaption(StringPool.GetString(313731335));
  }

  public float GetValue() => this.currentValue;

  public void SetValue(float value) => this.currentValue = value;

  public override string FormatValue(
    string toStringFormat,
    CultureInfo culture)
  {
    // If the format cannot be applied to a float, the format string is returned wrapped in two
    // pooled strings.
    return TextUtils.CanFormat<float>(this.GetValue(), toStringFormat) ? this.GetValue().ToString(toStringFormat, (IFormatProvider) culture.NumberFormat) : StringPool.GetString(313644508) + toStringFormat + StringPool.GetString(313644495);
  }

  public override void CollectValues(
    List<string> strings,
    List<double> weights)
  {
    strings.Add(this.GetKey());
    weights.Add((double) this.GetValue());
  }

  public override bool IsCompatibleWith(ConfigEntry copySource)
  {
    // Both key and exact runtime type must match, which keeps the cast valid. A match also copies
    // the source value into this entry.
    if (!copySource.GetKey().Equals(this.GetKey()) || !copySource.GetType().Equals(this.GetType()))
      return false;
    this.SetValue(((ScalarParameter2) copySource).GetValue());
    return true;
  }
}
