using System;

/// <summary>
/// The name under which a profile class is stored.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
internal sealed class StorageKeyAttribute : Attribute
{
    private string key;

    public StorageKeyAttribute(string key)
    {
        Key = key;
    }

    public string Key
    {
        get { return key; }
        set { key = value; }
    }
}
