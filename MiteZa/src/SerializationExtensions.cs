/*
 * Extension methods that write and read DateTime values, strings and int lists with BinaryWriter
 * and BinaryReader. Each read mirrors its write, so values must be read back in the order they
 * were written. Strings are stored as a UTF-8 byte count followed by the bytes, lists as a count
 * followed by each Int32, and dates as six Int32 fields.
 */
using System.IO;

internal static class SerializationExtensions
{
    /// <summary>
    /// Compares calendar fields down to the second, ignoring milliseconds and Kind, which matches
    /// the precision WriteDateTime keeps.
    /// </summary>
    public static bool IsSameToSecond(this System.DateTime first, System.DateTime second)
    {
        if (first.Year != second.Year)
        {
            return false;
        }
        if (first.Month != second.Month)
        {
            return false;
        }
        if (first.Day != second.Day)
        {
            return false;
        }
        if (first.Hour != second.Hour)
        {
            return false;
        }
        if (first.Minute != second.Minute)
        {
            return false;
        }
        if (first.Second != second.Second)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Milliseconds are dropped, and ReadDateTime rebuilds the value with Unspecified Kind.
    /// </summary>
    public static void WriteDateTime(this BinaryWriter writer, System.DateTime value)
    {
        writer.Write(value.Year);
        writer.Write(value.Month);
        writer.Write(value.Day);
        writer.Write(value.Hour);
        writer.Write(value.Minute);
        writer.Write(value.Second);
    }

    public static System.DateTime ReadDateTime(this BinaryReader reader)
    {
        return new System.DateTime(reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32());
    }

    public static void WriteString(this BinaryWriter writer, string value)
    {
        // Null and empty strings both write a zero length, so both read back as empty.
        if (string.IsNullOrEmpty(value))
        {
            writer.Write(0);
            return;
        }
        // The prefix is the UTF-8 byte count, not the character count; e.g. "aé" has 2 characters
        // but 3 bytes.
        writer.Write(System.Text.Encoding.UTF8.GetByteCount(value));
        writer.Write(System.Text.Encoding.UTF8.GetBytes(value));
    }

    public static string ReadString(this BinaryReader reader)
    {
        int length = reader.ReadInt32();
        if (length == 0)
        {
            return string.Empty;
        }
        return System.Text.Encoding.UTF8.GetString(reader.ReadBytes(length));
    }

    public static void WriteIntList(this BinaryWriter writer, System.Collections.Generic.List<int> values)
    {
        // A null list is written like an empty one and reads back as an empty list, never null.
        if (values == null || values.Count == 0)
        {
            writer.Write(0);
            return;
        }
        writer.Write(values.Count);
        foreach (int item in values)
        {
            writer.Write(item);
        }
    }

    public static System.Collections.Generic.List<int> ReadIntList(this BinaryReader reader)
    {
        int count = reader.ReadInt32();
        var list = new System.Collections.Generic.List<int>();
        for (int i = 0; i < count; i++)
        {
            list.Add(reader.ReadInt32());
        }
        return list;
    }
}
