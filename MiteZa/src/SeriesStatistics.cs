/// <summary>
/// Holds summary values for one ShapeRecord: its ZMm as base value, the summed part area, the
/// parts' smallest and largest bound X and Y, the part count, a tag and an eight-element uint
/// array. The values are filled either from a record by the second constructor or from a binary
/// stream by Deserialize. Serialize writes a record with the same fixed layout. ToString joins all
/// nine values with pooled label texts.
/// </summary>
internal sealed class SeriesStatistics
{
    private float baseValue;
    private float sum;
    private float minValue;
    private float minLevel;
    private float maxValue;
    private float maxLevel;
    private uint count;
    private float tag;
    /// <summary>
    /// Starts as eight zero elements. GetData returns this same array, so writes through it change
    /// the instance.
    /// </summary>
    private uint[] data = new uint[8];
    public SeriesStatistics()
    {
    }
    public SeriesStatistics(ShapeRecord record)
    {
        // Base value and tag are set before the empty check, so a record with no parts still
        // carries its ZMm while count, sum and bounds stay 0.
        SetBaseValue(record.ZMm);
        SetTag(0f);
        // Enumerable.Min and Max throw on an empty sequence, and this early return avoids that.
        if (record.GetParts().Count == 0)
        {
            return;
        }
        SetCount((uint)record.GetParts().Count);
        // Adds up each part's GetArea and narrows the total to float.
        SetSum((float)System.Linq.Enumerable.Sum(record.GetParts(), (Polygon part) => part.GetArea()));
        // Example: parts with MinBounds.X of 2 and 5 and MaxBounds.X of 8 and 12 give minValue 2
        // and maxValue 12. The Y bounds give minLevel and maxLevel the same way.
        SetMinValue((float)System.Linq.Enumerable.Min(record.GetParts(), (Polygon part) => part.MinBounds.X));
        SetMinLevel((float)System.Linq.Enumerable.Min(record.GetParts(), (Polygon part) => part.MinBounds.Y));
        SetMaxValue((float)System.Linq.Enumerable.Max(record.GetParts(), (Polygon part) => part.MaxBounds.X));
        SetMaxLevel((float)System.Linq.Enumerable.Max(record.GetParts(), (Polygon part) => part.MaxBounds.Y));
    }
    public float GetBaseValue()
    {
        return baseValue;
    }
    public void SetBaseValue(float value)
    {
        baseValue = value;
    }
    public float GetSum()
    {
        return sum;
    }
    public void SetSum(float value)
    {
        sum = value;
    }
    public float GetMinValue()
    {
        return minValue;
    }
    public void SetMinValue(float value)
    {
        minValue = value;
    }
    public float GetMinLevel()
    {
        return minLevel;
    }
    public void SetMinLevel(float value)
    {
        minLevel = value;
    }
    public float GetMaxValue()
    {
        return maxValue;
    }
    public void SetMaxValue(float value)
    {
        maxValue = value;
    }
    public float GetMaxLevel()
    {
        return maxLevel;
    }
    public void SetMaxLevel(float value)
    {
        maxLevel = value;
    }
    public uint GetCount()
    {
        return count;
    }
    public void SetCount(uint value)
    {
        count = value;
    }
    public float GetTag()
    {
        return tag;
    }
    public void SetTag(float value)
    {
        tag = value;
    }
    public uint[] GetData()
    {
        return data;
    }
    public void SetData(uint[] value)
    {
        data = value;
    }
    /// <summary>
    /// Reads six floats, a uint count, a float tag and eight uints, 64 bytes in all. A stream that
    /// ends early makes BinaryReader throw EndOfStreamException.
    /// </summary>
    public static SeriesStatistics Deserialize(System.IO.BinaryReader reader)
    {
        SeriesStatistics stats = new SeriesStatistics();
        stats.SetBaseValue(reader.ReadSingle());
        stats.SetSum(reader.ReadSingle());
        stats.SetMinValue(reader.ReadSingle());
        stats.SetMinLevel(reader.ReadSingle());
        stats.SetMaxValue(reader.ReadSingle());
        stats.SetMaxLevel(reader.ReadSingle());
        stats.SetCount(reader.ReadUInt32());
        stats.SetTag(reader.ReadSingle());
        // A new array replaces the default before filling, so each call gets its own data.
        stats.SetData(new uint[8]);
        for (int i = 0; i < stats.GetData().Length; i++)
        {
            stats.GetData()[i] = reader.ReadUInt32();
        }
        return stats;
    }
    public static void Serialize(SeriesStatistics stats, System.IO.BinaryWriter writer)
    {
        SeriesStatistics reserved = new SeriesStatistics();
        writer.Write(stats.GetBaseValue());
        writer.Write(stats.GetSum());
        writer.Write(stats.GetMinValue());
        writer.Write(stats.GetMinLevel());
        writer.Write(stats.GetMaxValue());
        writer.Write(stats.GetMaxLevel());
        writer.Write(stats.GetCount());
        writer.Write(stats.GetTag());
        reserved.SetData(new uint[8]);
        for (int i = 0; i < reserved.GetData().Length; i++)
        {
            writer.Write(reserved.GetData()[i]);
        }
    }
    public override string ToString()
    {
        // The handler's 34 and 18 are size hints, with 18 formatted items: a label and a value for
        // each of the nine fields.
        System.Runtime.CompilerServices.DefaultInterpolatedStringHandler builder = new System.Runtime.CompilerServices.DefaultInterpolatedStringHandler(34, 18);
        builder.AppendFormatted(StringPool.GetString(313729202));
        builder.AppendLiteral(StringPool.GetString(313760777));
        builder.AppendFormatted(GetBaseValue());
        builder.AppendLiteral(StringPool.GetString(313757252));
        builder.AppendFormatted(StringPool.GetString(313729191));
        builder.AppendLiteral(StringPool.GetString(313760777));
        builder.AppendFormatted(GetSum());
        builder.AppendLiteral(StringPool.GetString(313757252));
        builder.AppendFormatted(StringPool.GetString(313729178));
        builder.AppendLiteral(StringPool.GetString(313760777));
        builder.AppendFormatted(GetMinValue());
        builder.AppendLiteral(StringPool.GetString(313757252));
        builder.AppendFormatted(StringPool.GetString(313729169));
        builder.AppendLiteral(StringPool.GetString(313760777));
        builder.AppendFormatted(GetMinLevel());
        builder.AppendLiteral(StringPool.GetString(313757252));
        builder.AppendFormatted(StringPool.GetString(313729156));
        builder.AppendLiteral(StringPool.GetString(313760777));
        builder.AppendFormatted(GetMaxValue());
        builder.AppendLiteral(StringPool.GetString(313757252));
        builder.AppendFormatted(StringPool.GetString(313729403));
        builder.AppendLiteral(StringPool.GetString(313760777));
        builder.AppendFormatted(GetMaxLevel());
        builder.AppendLiteral(StringPool.GetString(313757252));
        builder.AppendFormatted(StringPool.GetString(313729390));
        builder.AppendLiteral(StringPool.GetString(313760777));
        builder.AppendFormatted(GetCount());
        builder.AppendLiteral(StringPool.GetString(313757252));
        builder.AppendFormatted(StringPool.GetString(313729373));
        builder.AppendLiteral(StringPool.GetString(313760777));
        builder.AppendFormatted(GetTag());
        builder.AppendLiteral(StringPool.GetString(313757252));
        builder.AppendFormatted(StringPool.GetString(313729350));
        builder.AppendLiteral(StringPool.GetString(313760777));
        builder.AppendFormatted(GetData());
        return builder.ToStringAndClear();
    }
}
