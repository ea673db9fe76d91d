/// <summary>
/// Treats a ViewMode2 as valid unless it equals None or Undefined.
/// </summary>
internal static class MpExtensions
{
    public static bool IsValidValue(this ViewMode2 mode)
    {
        if (mode.Equals(ViewMode2.None) || mode.Equals(ViewMode2.Undefined))
        {
            return false;
        }
        return true;
    }
}
