/// <summary>
/// Holds three strings fetched from StringPool once, when the type is initialized.
/// </summary>
internal sealed class ResourceKeys
{
    public static readonly string FirstKey = StringPool.GetString(313767953);

    public static readonly string SecondKey = StringPool.GetString(313767942);

    public static readonly string ThirdKey = StringPool.GetString(313768189);
}
