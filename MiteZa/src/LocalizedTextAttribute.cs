using System;

/// <summary>
/// Resource key of the display name of a class, for example the section title of its variables in
/// a text template.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
internal sealed class LocalizedTextAttribute : Attribute
{
    private string key;

    public LocalizedTextAttribute(string key)
    {
        Key = key;
    }

    public string Key
    {
        get { return key; }
        set { key = value; }
    }

    /// <summary>
    /// Looked up at call time, so a language change applies; a missing entry gives the key.
    /// </summary>
    public string GetLocalizedText()
    {
        return Localizer.Localize(Key);
    }
}
