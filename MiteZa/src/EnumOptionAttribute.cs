using System;
using System.Reflection;

/// <summary>
/// Binds an enum property to text by member name (any case) or by number; the editor lists the
/// members of EnumType.
/// </summary>
internal sealed class EnumOptionAttribute : PropertyBindingAttribute
{
    private Type enumType;

    private bool isAdvanced;

    public EnumOptionAttribute(string name, string displayName, Type enumType, bool isAdvanced)
        : base(name, displayName)
    {
        EnumType = enumType;
        IsAdvanced = isAdvanced;
    }

    public Type EnumType
    {
        get { return enumType; }
        set { enumType = value; }
    }

    public bool IsAdvanced
    {
        get { return isAdvanced; }
        set { isAdvanced = value; }
    }

    /// <summary>
    /// The text is parsed as the property's own enum type, by member name or by number (a number
    /// that names no member is kept: the commands take the app settings for a type they do not list).
    /// Text that is neither leaves the property unchanged, writes the allowed names and returns false.
    /// </summary>
    public override bool SetBoundValue(object target, PropertyInfo property, string text)
    {
        Type type = property.PropertyType;
        object value = null;
        try
        {
            value = Enum.Parse(type, text.Trim(), true);
        }
        catch (Exception)
        {
            value = null;
        }
        if (value == null)
        {
            AppBootstrap.WriteHeadlessLine(SourceName + StringPool.GetString(313782700) + string.Join(ItemSeparator.ToString(), Enum.GetNames(type)));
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
