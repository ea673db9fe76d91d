// Stand-in for the hidden string table. The real table and its decoder are not in the source.
// Every id gives the placeholder "s" + id (e.g. 313776067 gives "s313776067"): no text is decoded.
internal static class StringPool
{
    public static string GetString(int id)
    {
        return "s" + id;
    }
}
