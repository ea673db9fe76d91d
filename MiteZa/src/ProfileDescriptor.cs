/// <summary>
/// One "property" line of a PLY header. For a scalar property ("property float x") kind is the
/// data type, label the name and score its size in bytes. For a list property ("property list
/// uchar int vertex_index") listcountpropertytype is the type of the count, and kind and label are
/// the list's name; score is then the size of the count.
/// </summary>
internal sealed class ProfileDescriptor
{
    public string kind = string.Empty;
    public string label = string.Empty;
    public int score;
    public string listcountpropertytype = string.Empty;

    public ProfileDescriptor(string line)
    {
        string[] parts = line.Split(new[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length >= 5 && parts[1].Equals("list"))
        {
            listcountpropertytype = parts[2];
            kind = parts[4];
            label = parts[4];
            score = SizeOf(parts[2]);
        }
        else if (parts.Length >= 3)
        {
            kind = parts[1];
            label = parts[2];
            score = SizeOf(parts[1]);
        }
    }

    /// <summary>
    /// Byte size of a PLY scalar type; 0 for an unknown type.
    /// </summary>
    private static int SizeOf(string type)
    {
        switch (type)
        {
            case "char":
            case "uchar":
            case "int8":
            case "uint8":
                return 1;
            case "short":
            case "ushort":
            case "int16":
            case "uint16":
                return 2;
            case "int":
            case "uint":
            case "int32":
            case "uint32":
            case "float":
            case "float32":
                return 4;
            case "double":
            case "float64":
                return 8;
            default:
                return 0;
        }
    }
}
