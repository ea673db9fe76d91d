/// <summary>
/// License kinds numbered 0 to 7 in declaration order; Unknown is 0 and therefore the default
/// value.
/// </summary>
internal enum LicenseType
{
    Unknown,
    Hobby,
    Commercial,
    Industrial,
    Server,
    Educational,
    Development,
    Free
}
