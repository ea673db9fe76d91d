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

    /// <summary>
    /// A Guid written as a pooled string. A placeholder is no Guid, so the stand-in gives one made from
    /// the id: the id's bytes in the last field, the same Guid for the same id (nothing is decoded).
    /// </summary>
    public static System.Guid GetGuid(int id)
    {
        byte[] bytes = new byte[16];
        System.BitConverter.GetBytes(id).CopyTo(bytes, 12);
        return new System.Guid(bytes);
    }

    /// <summary>
    /// A Guid format written as a pooled string. A placeholder is no Guid format, so the stand-in gives
    /// the default one for every id.
    /// </summary>
    public static string GetGuidFormat(int id)
    {
        return string.Empty;
    }
}
