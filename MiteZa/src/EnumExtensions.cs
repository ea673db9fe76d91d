/*
 * Returns the first attribute of type T declared on an enum value's member, or null when that
 * member has none.
 */
using System;

internal static class EnumExtensions
{
    public static T GetAttribute<T>(this Enum enumerationValue)
        where T : Attribute
    {
        object[] memInfo = enumerationValue.GetType().GetMember(enumerationValue.ToString())[0]
            .GetCustomAttributes(typeof (T), false);
        return memInfo.Length == 0 ? null : (T) memInfo[0];
    }
}
