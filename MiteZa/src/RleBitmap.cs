/// <summary>
/// Holds one slice layer as a big-endian record with five header words, a bit-length word, a 4-byte
/// marker and run-length-encoded bytes. WriteTo parses that record from a stream, and ReadFrom
/// writes it back. DecodeLayer compresses pixels into that encoding, and EncodeLayer expands it
/// into a Width×Height buffer of 0 and 0xFF. Each stored byte is bit-reversed. Before reversal, the
/// top bit marks set pixels and the low seven bits hold the run length minus one.
/// </summary>
internal sealed class RleBitmap : SliceDataBase
{
    public uint HeaderWord0;
    public uint HeaderWord1;
    public uint HeaderWord2;
    public uint Width;
    public uint Height;
    public uint DataBitLength;
    public int DataMarker = 5244320;

    public RleBitmap(int layerIndex, float positionZ, float exposureTime)
        : base(layerIndex, positionZ, exposureTime, null)
    {
    }

    public override void WriteTo(System.IO.Stream stream, SliceRendererBase renderer)
    {
        ResinSliceFile file = (ResinSliceFile)renderer;
        System.IO.BinaryReader reader = new System.IO.BinaryReader(stream);
        HeaderWord0 = BinaryExtensions.ReadUInt32BigEndian(reader);
        HeaderWord1 = BinaryExtensions.ReadUInt32BigEndian(reader);
        HeaderWord2 = BinaryExtensions.ReadUInt32BigEndian(reader);
        Width = BinaryExtensions.ReadUInt32BigEndian(reader);
        Height = BinaryExtensions.ReadUInt32BigEndian(reader);
        // The length word counts bits and includes the 4-byte marker. For example, 96 bits gives
        // 12 bytes, which leaves 8 RLE bytes.
        int dataLength = (int)(BinaryExtensions.ReadUInt32BigEndian(reader) / 8) - 4;
        // ReadInt32 is little-endian, unlike the header words.
        DataMarker = reader.ReadInt32();
        SetSliceData(reader.ReadBytes(dataLength));
        // Recomputed from the bytes actually read, so a short stream gives a smaller value than
        // the header held.
        DataBitLength = (uint)((GetSliceData().Length + 4) * 8);
    }

    public override void ReadFrom(System.IO.Stream stream, SliceRendererBase renderer)
    {
        ResinSliceFile file = (ResinSliceFile)renderer;
        System.IO.BinaryWriter writer = new System.IO.BinaryWriter(stream);
        BinaryExtensions.WriteUInt32BigEndian(writer, HeaderWord0);
        BinaryExtensions.WriteUInt32BigEndian(writer, HeaderWord1);
        BinaryExtensions.WriteUInt32BigEndian(writer, HeaderWord2);
        BinaryExtensions.WriteUInt32BigEndian(writer, Width);
        BinaryExtensions.WriteUInt32BigEndian(writer, Height);
        BinaryExtensions.WriteUInt32BigEndian(writer, DataBitLength);
        // Written little-endian, which matches how WriteTo reads it.
        writer.Write(DataMarker);
        writer.Write(GetSliceData());
    }

    public override byte[] EncodeLayer(SliceRendererBase renderer, byte[] data = null)
    {
        SliceRendererBase source = renderer;
        ResinSliceFile file = (ResinSliceFile)source;
        byte[] pixels = DecodeRle(GetSliceData(), (int)Width, (int)Height);
        return pixels;
    }

    public override void DecodeLayer(byte[] pixels, SliceRendererBase renderer)
    {
        ResinSliceFile file = (ResinSliceFile)renderer;
        // The dimensions come from the file's slice size, while EncodeRle encodes whatever length
        // pixels has.
        Height = (uint)file.GetSliceSize().Height;
        Width = (uint)file.GetSliceSize().Width;
        SetSliceData(EncodeRle(pixels));
        DataBitLength = (uint)((GetSliceData().Length + 4) * 8);
    }

    private static byte[] DecodeRle(byte[] data, int width, int height)
    {
        int position, index;
        // The new array starts zeroed, so clear runs only move the position forward.
        byte[] pixels = new byte[width * height];
        position = 0;
        foreach (byte raw in data)
        {
            // Example: stored byte 0xC1 reverses to 0x83, which means set with a run of 3+1 = 4
            // pixels.
            byte code = ReverseBits(raw);
            int runLength = (code & 0x7F) + 1;
            bool isSet = (code & 0x80) == 0x80;
            // Runs are clamped at the end of the buffer. Bytes left after it fills are ignored,
            // and if the data runs out early the remaining pixels stay 0.
            int end = System.Math.Min(position + runLength, pixels.Length);
            for (index = position; index < end; index++)
            {
                if (isSet)
                    pixels[index] = 0xFF;
            }
            position = end;
            if (position >= pixels.Length)
                break;
        }
        return pixels;
    }

    private static byte[] EncodeRle(byte[] pixels)
    {
        int index;
        byte code;
        int runLength;
        System.Collections.Generic.List<byte> output = new System.Collections.Generic.List<byte>();
        for (index = 0; index < pixels.Length; index++)
        {
            code = 0;
            // Only exactly 0xFF counts as set. Run matching compares exact bytes, though, so clear
            // bytes 0x00 and 0x10 start separate runs.
            if (pixels[index] == 0xFF)
                code = 0x80;
            bool continuing = true;
            runLength = 1;
            // Runs are capped at 128 because seven bits hold length−1 from 0 to 127.
            while (continuing && (index < pixels.Length - 1 && runLength < 128))
            {
                if (pixels[index] == pixels[index + 1])
                {
                    runLength++;
                    // Index moves along inside the run, and the for loop's increment then steps
                    // past the run's last pixel.
                    index++;
                }
                else
                {
                    continuing = false;
                }
            }
            code = (byte)((runLength - 1 & 0x7F) | code);
            // Example: FF FF FF 00 gives 0x82, which is stored as 0x41, and then 0x00, which is
            // stored as 0x00.
            output.Add(ReverseBits(code));
        }
        return output.ToArray();
    }

    /// <summary>
    /// Moves bit i of the low byte to bit 7−i, and higher bits of value are ignored.
    /// </summary>
    private static byte ReverseBits(int value)
    {
        int result = 0;
        for (int bit = 8; bit > 0; bit--)
        {
            if ((value & (1 << (bit - 1))) == (1 << (bit - 1)))
            {
                result |= 1 << (8 - bit);
            }
        }
        return (byte)result;
    }
}
