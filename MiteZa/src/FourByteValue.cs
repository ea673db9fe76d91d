/*
 * Holds four bytes as separate fields. ToUInt copies them into an array in field order and lets
 * BitConverter read it with the machine's byte order, so on a little-endian machine bytes 1, 0, 0,
 * 0 give 1. ToString joins the four numbers with one pooled separator.
 */
using System;

internal struct FourByteValue
{
    public byte first;
    public byte second;
    public byte third;
    public byte fourth;

    /// <summary>
    /// Reads indices 0 to 3 only; an array shorter than four throws IndexOutOfRangeException, and
    /// extra bytes are ignored.
    /// </summary>
    public FourByteValue(byte[] bytes)
    {
        first = bytes[0];
        second = bytes[1];
        third = bytes[2];
        fourth = bytes[3];
    }

    public FourByteValue(byte firstByte, byte secondByte, byte thirdByte, byte fourthByte)
    {
        first = firstByte;
        third = thirdByte;
        fourth = fourthByte;
        second = secondByte;
    }

    public uint ToUInt()
    {
        var array = new byte[4];
        array[0] = first;

        array[1] = second;

        array[2] = third;

        array[3] = fourth;
        return BitConverter.ToUInt32(array, 0);
    }

    public override string ToString()
    {
        return first + StringPool.GetString(313757252) + second + StringPool.GetString(313757252) + third +
               StringPool.GetString(313757252) + fourth;
    }
}
