/*
 * One layer of a binary slice file: a 32-byte table entry plus encoded pixel data. WriteTo reads
 * these from a stream and ReadFrom writes them back. From file version 518 there is also a 44-byte
 * extended record per layer.
 */
using SkiaSharp;

internal sealed class LayerRecord : SliceDataBase
{
    public int DataOffset;

    public int DataLength;

    public float Thickness;

    public float SecondaryValue;

    public float CenterX;

    public float CenterY;

    private uint flags;

    public byte[] ReservedBytes;

    public uint ExtraValueOne;

    public uint ExtraValueTwo;

    public uint ExtraValueThree;

    public float[] ExtraFloats = new float[8];

    /// <summary>
    /// ReservedBytes stays null until WriteTo or DecodeLayer sets it, and ReadFrom needs it to be
    /// set.
    /// </summary>
    public LayerRecord(int layerIndex, float firstValue, float centerY, float centerX, float thickness, float secondaryValue)
        : base(layerIndex, firstValue, centerY, null)
    {
        CenterX = centerX;
        Thickness = thickness;
        SecondaryValue = secondaryValue;
        CenterY = centerY;
    }

    public uint GetFlags()
    {
        return flags;
    }

    public void SetFlags(uint value)
    {
        flags = value;
    }

    public override void WriteTo(System.IO.Stream stream, SliceRendererBase renderer)
    {
        SliceFile file = (SliceFile)renderer;
        BinaryReader binaryReader = new BinaryReader(stream);
        long position = binaryReader.BaseStream.Position;
        // The table entry is two ints, four floats and 8 bytes, 32 bytes in all.
        DataOffset = binaryReader.ReadInt32();
        DataLength = binaryReader.ReadInt32();
        Thickness = binaryReader.ReadSingle();
        SecondaryValue = binaryReader.ReadSingle();
        CenterX = binaryReader.ReadSingle();
        CenterY = binaryReader.ReadSingle();
        ReservedBytes = binaryReader.ReadBytes(8);
        // The offset and length are checked against the stream length before the seek, so a bad
        // table entry fails instead of reading past the end.
        if (DataOffset < 0 || DataLength < 0 || (long)DataOffset + DataLength > binaryReader.BaseStream.Length)
        {
            throw new System.IO.InvalidDataException("Layer data lies outside the file.");
        }
        binaryReader.BaseStream.Position = DataOffset;
        SetSliceData(binaryReader.ReadBytes(DataLength));
        if (file.Version >= 518)
        {
            // The extended records start 24 bytes past ExtendedFieldThree() and are 44 bytes each:
            // three uints plus eight floats. Layer 2 starts 112 bytes past it.
            stream.Position = file.ExtendedFieldThree() + 12u + 4u + 4u + 4u + LayerNrZeroBased * 44;
            ExtraValueOne = binaryReader.ReadUInt32();
            ExtraValueTwo = binaryReader.ReadUInt32();
            ExtraValueThree = binaryReader.ReadUInt32();
            for (int i = 0; i < ExtraFloats.Length; i++)
            {
                ExtraFloats[i] = binaryReader.ReadSingle();
            }
        }
        // Moves to just after this table entry, so the next layer's entry can be read in sequence.
        binaryReader.BaseStream.Position = position + 32;
        DataLength = (int)GetEstimatedSize();
    }

    public override void ReadFrom(System.IO.Stream stream, SliceRendererBase renderer)
    {
        SliceFile file = (SliceFile)renderer;
        // The pixel data goes at the stream's current position, and that offset is recorded in the
        // table.
        DataOffset = (int)stream.Position;
        // Table entries start 20 bytes past settingsOffset and are 32 bytes each, so layer 3
        // starts 116 bytes past it.
        stream.Position = file.settingsOffset + 12u + 4u + 4u + LayerNrZeroBased * 32;
        BinaryWriter binaryWriter = new BinaryWriter(stream);
        binaryWriter.Write(DataOffset);
        binaryWriter.Write(DataLength);
        binaryWriter.Write(Thickness);
        binaryWriter.Write(SecondaryValue);
        binaryWriter.Write(CenterX);
        binaryWriter.Write(CenterY);
        binaryWriter.Write(ReservedBytes);
        if (file.Version >= 518)
        {
            stream.Position = file.ExtendedFieldThree() + 12u + 4u + 4u + 4u + LayerNrZeroBased * 44;
            binaryWriter.Write(DataOffset);
            binaryWriter.Write(DataLength);
            // The extended record stores the offset, the length and peakUsage, and pads its eight
            // floats with zeros.
            binaryWriter.Write((uint)peakUsage);
            for (int i = 0; i < ExtraFloats.Length; i++)
            {
                binaryWriter.Write(0f);
            }
        }
        // Leaves the stream just past this layer's data, ready for the next layer's data.
        stream.Position = DataOffset;
        binaryWriter.Write(GetSliceData());
    }

    public override byte[] EncodeLayer(SliceRendererBase renderer, byte[] data = null)
    {
        SliceFile file = (SliceFile)renderer;
        // Expands the stored nibble runs into a ResX by ResY pixel buffer.
        return PixelRunCodec.DecodeNibbleRuns(file.ResX, file.ResY, GetSliceData());
    }

    public override void DecodeLayer(byte[] data, SliceRendererBase renderer)
    {
        _ = (SliceFile)renderer;
        ReservedBytes = new byte[8];
        // Compresses raw pixels into nibble runs and sets DataLength to the size estimate that
        // ReadFrom writes.
        SetSliceData(PixelRunCodec.EncodeNibbleRuns(data));
        DataLength = (int)GetEstimatedSize();
    }
}
