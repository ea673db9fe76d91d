/// <summary>
/// The io2 name of FlaggedItem: a check box whose last argument marks it advanced; IsDependent is
/// the io2 name for IsAdvanced.
/// </summary>
internal sealed class FBoolAttribute : SettingsPropertyAttribute
{
    public FBoolAttribute(string name, string description, ItemContainer container, SettingsFormat format, bool isAdvanced = false)
        : base(name, description, container, format)
    {
        IsAdvanced = isAdvanced;
    }

    public bool IsDependent
    {
        get { return IsAdvanced; }
        set { IsAdvanced = value; }
    }
}
