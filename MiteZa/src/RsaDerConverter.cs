/*
 * Converts RSA keys between RSAParameters and DER bytes in the PKCS#1 layout: a SEQUENCE (tag
 * 0x30) holding INTEGERs (tag 0x02). A public key holds the modulus and exponent; a private key
 * holds a zero version followed by the eight private fields. Export writes the integers into an
 * inner stream first, so the sequence length is known before it is written, and returns raw bytes.
 * Import takes Base64 text and reads the same layout back. WriteLength/ReadLength and
 * WriteInteger/ReadInteger handle DER's length forms and sign padding in both directions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

internal sealed class RsaDerConverter {
    public static byte[] ExportPublicKey(ref RSAParameters parameters) {
        using System.IO.MemoryStream stream = new System.IO.MemoryStream();
        System.IO.BinaryWriter writer = new System.IO.BinaryWriter(stream);
        // This is the outer SEQUENCE tag; its length can only follow once the inner content is
        // complete.
        writer.Write((byte)48);
        using (System.IO.MemoryStream inner = new System.IO.MemoryStream()) {
            System.IO.BinaryWriter innerWriter = new System.IO.BinaryWriter(inner);
            WriteInteger(innerWriter, parameters.Modulus, isUnsigned: true);
            WriteInteger(innerWriter, parameters.Exponent, isUnsigned: true);
            int length = (int)inner.Length;
            WriteLength(writer, length);
            // GetBuffer can be longer than the data written, so only the first length bytes are
            // copied.
            writer.Write(inner.GetBuffer(), 0, length);
        }
        return stream.ToArray();
    }

    public static void ImportPublicKey(string base64, ref RSAParameters parameters) {
        using System.IO.MemoryStream stream = new System.IO.MemoryStream(Convert.FromBase64String(base64));
        using System.IO.BinaryReader reader = new System.IO.BinaryReader(stream);
        // The outer tag and length are read and not checked; the integers are then read in the
        // order Export writes them.
        reader.ReadByte();
        ReadLength(reader);
        byte[] modulus = ReadInteger(reader, -1);
        byte[] exponent = ReadInteger(reader, -1);
        parameters.Modulus = modulus;
        parameters.Exponent = exponent;
    }

    public static byte[] ExportPrivateKey(ref RSAParameters parameters) {
        using System.IO.MemoryStream stream = new System.IO.MemoryStream();
        System.IO.BinaryWriter writer = new System.IO.BinaryWriter(stream);
        writer.Write((byte)48);
        using (System.IO.MemoryStream inner = new System.IO.MemoryStream()) {
            System.IO.BinaryWriter innerWriter = new System.IO.BinaryWriter(inner);
            // A one-byte zero array encodes as 02 01 00, the version field that ImportPrivateKey
            // reads and discards.
            WriteInteger(innerWriter, new byte[1], isUnsigned: true);
            WriteInteger(innerWriter, parameters.Modulus, isUnsigned: true);
            WriteInteger(innerWriter, parameters.Exponent, isUnsigned: true);
            WriteInteger(innerWriter, parameters.D, isUnsigned: true);
            WriteInteger(innerWriter, parameters.P, isUnsigned: true);
            WriteInteger(innerWriter, parameters.Q, isUnsigned: true);
            WriteInteger(innerWriter, parameters.DP, isUnsigned: true);
            WriteInteger(innerWriter, parameters.DQ, isUnsigned: true);
            WriteInteger(innerWriter, parameters.InverseQ, isUnsigned: true);
            int length = (int)inner.Length;
            WriteLength(writer, length);
            writer.Write(inner.GetBuffer(), 0, length);
        }
        return stream.ToArray();
    }

    public static void ImportPrivateKey(string base64, ref RSAParameters parameters) {
        using System.IO.MemoryStream stream = new System.IO.MemoryStream(Convert.FromBase64String(base64));
        using System.IO.BinaryReader reader = new System.IO.BinaryReader(stream);
        reader.ReadByte();
        ReadLength(reader);
        ReadInteger(reader, -1);
        byte[] modulus = ReadInteger(reader, -1);
        parameters.Modulus = modulus;
        parameters.Exponent = ReadInteger(reader, -1);
        // RSA key import expects D to be as long as the modulus, and P, Q, DP, DQ and InverseQ to
        // be half as long, rounded up. A 256-byte modulus gives 128; a 255-byte one gives 127 plus
        // 1. ReadInteger left-pads with zeros to reach these lengths.
        int modulusLength = parameters.Modulus.Length;
        int halfLength = modulusLength / 2;
        if (modulusLength % 2 > 0)
            halfLength++;
        parameters.D = ReadInteger(reader, modulusLength);
        parameters.P = ReadInteger(reader, halfLength);
        parameters.Q = ReadInteger(reader, halfLength);
        parameters.DP = ReadInteger(reader, halfLength);
        parameters.DQ = ReadInteger(reader, halfLength);
        parameters.InverseQ = ReadInteger(reader, halfLength);
    }

    private static void WriteLength(System.IO.BinaryWriter writer, int length) {
        if (length < 0) {
            throw new ArgumentOutOfRangeException(StringPool.GetString(313575602), StringPool.GetString(313575593));
        }
        // In the short form, lengths 0 to 127 fit in a single byte.
        if (length < 128) {
            writer.Write((byte)length);
            return;
        }
        // In the long form, the code counts the bytes needed, writes 0x80 with that count, then
        // writes the length big-endian. For example, 300 (0x012C) needs 2 bytes and is written 82
        // 01 2C.
        int remaining = length;
        int byteCount = 0;
        while (remaining > 0) {
            remaining >>= 8;
            byteCount++;
        }
        writer.Write((byte)(byteCount | 0x80));
        for (int i = byteCount - 1; i >= 0; i--)
            writer.Write((byte)(length >> 8 * i));
    }

    private static int ReadLength(System.IO.BinaryReader reader) {
        int length = reader.ReadByte();
        // When the high bit is clear, this is the short form and the byte itself is the length.
        if ((length >>> 7) == 0)
            return length;
        // 0x80 is the indefinite form, which is reported as -1.
        if (128 == length)
            return -1;
        if (length < 0)
            throw new EndOfStreamException(StringPool.GetString(313575559));
        // 0xFF is reserved in DER and is rejected.
        if (255 == length)
            throw new IOException(StringPool.GetString(313575776));
        // The low seven bits give how many length bytes follow; 82 01 2C reads 0x01 and then 0x2C,
        // giving 300.
        int byteCount = length & 0x7F;
        int bytesRead = 0;
        length = 0;
        while (true) {
            int next = reader.ReadByte();
            if (next < 0)
                throw new EndOfStreamException(StringPool.GetString(313575733));
            // The loop stops once the value uses bits above 23, since shifting in another 8 bits
            // would overflow a signed int.
            if ((length >>> 23) != 0)
                throw new IOException(StringPool.GetString(313575700));
            length = (length << 8) + next;
            if (++bytesRead >= byteCount)
                break;
        }
        return length;
    }

    private static void WriteInteger(System.IO.BinaryWriter writer, byte[] value, bool isUnsigned) {
        writer.Write((byte)2);
        // Leading zero bytes are skipped so the integer is minimal; an empty or all-zero array
        // becomes the single zero byte 02 01 00.
        int leadingZeros = 0;
        for (int i = 0; i < value.Length && value[i] == 0; i++)
            leadingZeros++;
        if (value.Length - leadingZeros == 0) {
            WriteLength(writer, 1);
            writer.Write((byte)0);
            return;
        }
        // A first byte above 127 would read as negative, so a 00 byte is prepended; {00, 80} is
        // written as 02 02 00 80. Every call in this class passes isUnsigned as true.
        if (isUnsigned && value[leadingZeros] > 127) {
            WriteLength(writer, value.Length - leadingZeros + 1);
            writer.Write((byte)0);
        }
        else {
            WriteLength(writer, value.Length - leadingZeros);
        }
        for (int i = leadingZeros; i < value.Length; i++)
            writer.Write(value[i]);
    }

    private static byte[] ReadInteger(System.IO.BinaryReader reader, int minLength) {
        System.Collections.Generic.List<byte> bytes = new System.Collections.Generic.List<byte>();
        if (reader.ReadByte() != 2)
            throw new Exception(StringPool.GetString(313575906));
        int length = ReadLength(reader);
        // A one-byte integer is kept as it is, so zero reads back as {0}.
        if (length == 1) {
            bytes.Add(reader.ReadByte());
        }
        else {
            for (int i = 0; i < length; i++) {
                byte value = reader.ReadByte();
                // Only a zero first byte is dropped, which undoes the sign padding that
                // WriteInteger adds.
                if (i != 0 || value != 0)
                    bytes.Add(value);
            }
        }
        // This left-pads with zeros up to minLength; -1 leaves the bytes as they were read.
        if (minLength > 0) {
            while (bytes.Count < minLength)
                bytes.Insert(0, 0);
        }
        return bytes.ToArray();
    }
    
    /// <summary>
    /// Compares the eight fields in the order listed and returns false at the first mismatch.
    /// </summary>
    public static bool KeysEqual(ref RSAParameters first, ref RSAParameters second) {
        if (!RandomUtil.ArraysEqual(first.Modulus, second.Modulus))
            return false;
        if (!RandomUtil.ArraysEqual(first.Exponent, second.Exponent))
            return false;
        if (!RandomUtil.ArraysEqual(first.D, second.D))
            return false;
        if (!RandomUtil.ArraysEqual(first.P, second.P))
            return false;
        if (!RandomUtil.ArraysEqual(first.Q, second.Q))
            return false;
        if (!RandomUtil.ArraysEqual(first.DP, second.DP))
            return false;
        if (!RandomUtil.ArraysEqual(first.DQ, second.DQ))
            return false;
        if (!RandomUtil.ArraysEqual(first.InverseQ, second.InverseQ))
            return false;
        return true;
    }
}
