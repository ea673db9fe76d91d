/*
 * Computes a table-driven 32-bit CRC, least significant bit first. The register crc starts at zero
 * and each Update continues from its current value, so data can be fed in pieces. No inversion
 * happens here, so callers set and read crc directly.
 */
using System.Collections.Generic;

internal sealed class Crc32Calculator
{
    public uint crc;
    /// <summary>
    /// Holds one precomputed entry for each possible byte value, filled once by the constructor.
    /// </summary>
    private uint[] table = new uint[256];

    public Crc32Calculator()
    {
        for (uint i = 0u; i < 256u; i++)
        {
            uint value = i;
            for (int bit = 0; bit < 8; bit++)
            {
                // Each of the eight steps shifts right once, and when the dropped low bit was 1 it
                // also XORs in the constant.
                if ((value & 1u) == 0u)
                    value >>= 1;
                else
                    value = value >> 1 ^ 3988292384u;
            }

            table[(int)i] = value;
        }
    }

    public void Update(byte[] buffer, int offset, int count)
    {
        int position = offset;
        // A count of zero or less leaves crc unchanged.
        while (position < offset + count)
        {
            // The low byte of the register XORed with the input byte selects the table entry. The
            // register is shifted right by 8 and mixed with that entry.
            byte index = (byte)crc;
            index ^= buffer[position];
            crc = table[index] ^ crc >> 8;
            position++;
        }
    }

    public void Update(List<byte[]> chunks)
    {
        foreach (byte[] chunk in chunks)
        {
            for (int position = 0; position < chunk.Length; position++)
            {
                byte index = (byte)crc;
                index ^= chunk[position];
                crc = table[index] ^ crc >> 8;
            }
        }
    }

    public void Update(byte value)
    {
        byte index = (byte)crc;
        index ^= value;
        crc = table[index] ^ crc >> 8;
    }
}
