using System;

/// <summary>
/// Marks a machine property as part of the machine profile, as opposed to bookkeeping fields such
/// as ids, flags and images.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
internal sealed class ProfileSettingAttribute : Attribute
{
}
