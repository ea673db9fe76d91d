/*
 * Base for keyed configuration entries. Subclasses format the value, add their names and numbers
 * to shared lists, and decide compatibility. The base stores the key and caption and joins key,
 * formatted value and caption into one description line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

public abstract class ConfigEntry
{
    private string _key;
    private string _caption;

    public abstract string FormatValue(string format, CultureInfo culture);

    public abstract void CollectValues(List<string> names, List<double> values);

    public abstract bool IsCompatibleWith(ConfigEntry other);

    public ConfigEntry(string key)
    {
        // A key that already starts with "$" is stored as given. Any other key is stored behind a
        // prefix from the string pool.
        if (key.StartsWith("$"))
        {
            SetKey(key);
            return;
        }
        SetKey(StringPool.GetString(313729478) + key);
    }

    public string GetKey()
    {
        return _key;
    }

    public void SetKey(string key)
    {
        _key = key;
    }

    public string GetCaption()
    {
        return _caption;
    }

    public void SetCaption(string caption)
    {
        _caption = caption;
    }

    public virtual string ToDisplayText()
    {
        return BuildDescription() + Environment.NewLine;
    }

    public virtual string BuildDescription()
    {
        // The value is formatted with the invariant culture, so the text does not change with the
        // system locale.
        return string.Concat(
            GetKey(),
            StringPool.GetString(313762144),
            FormatValue(StringPool.GetString(313723746), CultureInfo.InvariantCulture),
            StringPool.GetString(313757252),
            GetCaption(),
            StringPool.GetString(313762152));
    }
}
