/*
 * Returns the text of the DescriptionAttribute on the field named by the value's ToString(). If
 * there is none, it returns ToString() itself; when several exist, only the first is used.
 */
using System.ComponentModel;

internal static class EnumExtensions2
{
    public static string GetDescription<T>(this T value)
    {
        DescriptionAttribute[] attributes = value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false) as DescriptionAttribute[];

        if (attributes != null && attributes.Length != 0)
        {
            return attributes[0].Description;
        }
        return value.ToString();
    }
}
