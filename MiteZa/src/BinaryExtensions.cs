/*
 * Reads and writes numbers in big-endian byte order through BinaryWriter and BinaryReader. The
 * writers take the bytes from BitConverter and either reverse them or write them out in reverse
 * order. The readers read an exact number of bytes, reverse them and convert them back with
 * BitConverter. This assumes BitConverter gives little-endian bytes, as it does on little-endian
 * hosts.
 */
using System;
using System.IO;
using System.Linq;

internal static class BinaryExtensions
{
    /// <summary>
    /// Reverses the array in place and returns that same array, so the callers here pass only fresh
    /// arrays from GetBytes or ReadExactBytes.
    /// </summary>
    public static byte[] ReverseBytes(this byte[] bytes)
    {
        Array.Reverse(bytes);
        return bytes;
    }

    public static void WriteUInt16BigEndian(this BinaryWriter writer, ushort value)
    {
        writer.Write(ReverseBytes(BitConverter.GetBytes(value)));
    }

    public static void WriteInt16BigEndian(this BinaryWriter writer, short value)
    {
        writer.Write(ReverseBytes(BitConverter.GetBytes(value)));
    }

    public static void WriteUInt32BigEndian(this BinaryWriter writer, uint value)
    {
        writer.Write(ReverseBytes(BitConverter.GetBytes(value)));
    }

    /// <summary>
    /// Writes the low three bytes, most significant first, and drops the top byte: 0x00123456 is
    /// written as 12 34 56, and 0x01123456 gives the same bytes.
    /// </summary>
    public static void WriteUInt24BigEndian(this BinaryWriter writer, uint value)
    {
        var bytes = BitConverter.GetBytes(value);
        writer.Write(bytes[2]);
        writer.Write(bytes[1]);
        writer.Write(bytes[0]);
    }

    /// <summary>
    /// Negative values keep their two's-complement low bytes, so -1 is written as FF FF FF.
    /// </summary>
    public static void WriteInt24BigEndian(this BinaryWriter writer, int value)
    {
        var bytes = BitConverter.GetBytes(value);
        writer.Write(bytes[2]);
        writer.Write(bytes[1]);
        writer.Write(bytes[0]);
    }

    public static void WriteInt32BigEndian(this BinaryWriter writer, int value)
    {
        writer.Write(ReverseBytes(BitConverter.GetBytes(value)));
    }

    public static void WriteDoubleBigEndian(this BinaryWriter writer, double value)
    {
        writer.Write(ReverseBytes(BitConverter.GetBytes(value)));
    }

    public static void WriteSingleBigEndian(this BinaryWriter writer, float value)
    {
        writer.Write(ReverseBytes(BitConverter.GetBytes(value)));
    }

    /// <summary>
    /// The three bytes fill the low end and the top byte is zero, so no sign is extended: FF FF FF
    /// reads back as 16777215, not -1.
    /// </summary>
    public static int ReadInt24BigEndian(this BinaryReader reader)
    {
        var bytes = reader.ReadBytes(3);
        return BitConverter.ToInt32(new byte[] { bytes[2], bytes[1], bytes[0], 0 }, 0);
    }

    public static ushort ReadUInt16BigEndian(this BinaryReader reader)
    {
        return BitConverter.ToUInt16(reader.ReadExactBytes(2).ReverseBytes(), 0);
    }

    public static short ReadInt16BigEndian(this BinaryReader reader)
    {
        return BitConverter.ToInt16(reader.ReadExactBytes(2).ReverseBytes(), 0);
    }

    public static uint ReadUInt32BigEndian(this BinaryReader reader)
    {
        return BitConverter.ToUInt32(reader.ReadExactBytes(4).ReverseBytes(), 0);
    }

    public static int ReadInt32BigEndian(this BinaryReader reader)
    {
        return BitConverter.ToInt32(reader.ReadExactBytes(4).ReverseBytes(), 0);
    }

    public static double ReadDoubleBigEndian(this BinaryReader reader)
    {
        return BitConverter.ToDouble(reader.ReadExactBytes(8).ReverseBytes(), 0);
    }

    public static float ReadSingleBigEndian(this BinaryReader reader)
    {
        return BitConverter.ToSingle(reader.ReadExactBytes(4).ReverseBytes(), 0);
    }

    /// <summary>
    /// BinaryReader.ReadBytes returns a shorter array at the end of the stream instead of failing,
    /// and this turns that short read into an EndOfStreamException; a count of zero returns an
    /// empty array.
    /// </summary>
    public static byte[] ReadExactBytes(this BinaryReader reader, int count)
    {
        var bytes = reader.ReadBytes(count);
        if (bytes.Length != count)
        {
            throw new EndOfStreamException(string.Format("Unexpected end of stream. Expected to read: {0} bytes. Actually read: {1} bytes", count, bytes.Length));
        }

        return bytes;
    }
}
