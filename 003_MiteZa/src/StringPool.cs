// Stand-in for the hidden string table. The real table and its decoder are not in the source.
// Every id gives the placeholder "s" + id (e.g. 313776067 gives "s313776067"): no text is decoded.
internal static class StringPool
{
    public static string GetString(int id)
    {
        return "s" + id;
    }

    /// <summary>
    /// A culture named by a pooled string. A placeholder names no culture, so the stand-in gives
    /// the invariant culture for every id (no name is decoded or guessed).
    /// </summary>
    public static System.Globalization.CultureInfo GetCulture(int id)
    {
        return System.Globalization.CultureInfo.InvariantCulture;
    }
}
