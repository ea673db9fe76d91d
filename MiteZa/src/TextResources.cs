/// <summary>
/// Four public static fields all read the same pool key, so they start out equal. A fifth field
/// holds an empty string. None of them is readonly, so any code can reassign them.
/// </summary>
internal sealed class TextResources
{
    public static string ValueA = StringPool.GetString(313760863);

    public static string ValueB = StringPool.GetString(313760863);

    public static string ValueC = StringPool.GetString(313760863);

    public static string ValueD = StringPool.GetString(313760863);

    public static string EmptyValue = string.Empty;
}
