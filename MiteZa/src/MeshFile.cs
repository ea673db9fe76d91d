/*
 * Holds one layer's run-encoded pixel data, stored as a record: two line-end bytes, a big-endian
 * 32-bit length, a big-endian 16-bit reserved field, then the data. WriteTo reads such a record
 * from a stream and ReadFrom writes one. EncodeLayer returns a width-by-height pixel buffer
 * decoded from the stored runs, and DecodeLayer stores runs encoded from pixels, with both sizes
 * taken from the ModelDocument.
 */
using System.IO;

internal sealed class MeshFile : SliceDataBase
{
    public byte LineEndFirst = 13;

    public byte LineEndSecond = 10;

    public uint DataLength;

    public ushort Reserved;

    /// <summary>
    /// useLineFeed chooses 10 or 11 for the second header byte; the first stays 13.
    /// </summary>
    public MeshFile(int layerIndex, float positionZ, float thickness, bool useLineFeed)
        : base(layerIndex, positionZ, thickness, null)
    {
        if (useLineFeed)
        {
            LineEndSecond = 10;
        }
        else
        {
            LineEndSecond = 11;
        }
    }

    /// <summary>
    /// Reads a record despite its name. Because ReadFrom begins every record with 13 followed by 10
    /// or 11, the data ends where the next such pair starts. For data A B C then 13 10, the scan
    /// stops two bytes past C, giving a length of 3. Finding no pair, or a pair right after the
    /// header, takes everything to the end. The position is then reset and only the data is read,
    /// leaving the stream at the next header. The discarded cast throws unless renderer is a
    /// ModelDocument.
    /// </summary>
    public override void WriteTo(Stream stream, SliceRendererBase renderer)
    {
        _ = (ModelDocument)renderer;
        BinaryReader binaryReader = new BinaryReader(stream);
        LineEndFirst = binaryReader.ReadByte();
        LineEndSecond = binaryReader.ReadByte();
        DataLength = BinaryExtensions.ReadUInt32BigEndian(binaryReader);
        Reserved = BinaryExtensions.ReadUInt16BigEndian(binaryReader);
        long num = 0L;
        long position = binaryReader.BaseStream.Position;
        byte current = 0;
        for (long num2 = binaryReader.BaseStream.Position; num2 < stream.Length; num2 = stream.Position)
        {
            byte b = current;
            current = binaryReader.ReadByte();
            if (b == 13 && (current == 10 || current == 11))
            {
                num = binaryReader.BaseStream.Position - position - 2;
                break;
            }
        }
        if (num == 0)
        {
            num = stream.Length - position;
        }
        binaryReader.BaseStream.Position = position;
        SetSliceData(binaryReader.ReadBytes((int)num));
    }

    public override void ReadFrom(Stream stream, SliceRendererBase renderer)
    {
        _ = (ModelDocument)renderer;
        BinaryWriter binaryWriter = new BinaryWriter(stream);
        binaryWriter.Write(LineEndFirst);
        binaryWriter.Write(LineEndSecond);
        // DataLength is written as stored; it is not recomputed from the data's length.
        BinaryExtensions.WriteUInt32BigEndian(binaryWriter, DataLength);
        BinaryExtensions.WriteUInt16BigEndian(binaryWriter, Reserved);
        binaryWriter.Write(GetSliceData());
    }

    public override byte[] EncodeLayer(SliceRendererBase renderer, byte[] buffer = null)
    {
        ModelDocument document = (ModelDocument)renderer;
        int sma = document.GetSliceSize().Width;
        int smb = document.GetSliceSize().Height;
        return PixelRunCodec.DecodeParityRuns(sma, smb, GetSliceData());
    }

    public override void DecodeLayer(byte[] data, SliceRendererBase renderer)
    {
        ModelDocument document = (ModelDocument)renderer;
        int width = document.GetSliceSize().Width;
        int height = document.GetSliceSize().Height;
        SetSliceData(PixelRunCodec.EncodeFlaggedRuns(data, width, height, LayerNrZeroBased));
        Reserved = 0;
        // Copies the inherited peakUsage value into DataLength, which ReadFrom then writes into
        // the header.
        DataLength = (uint)peakUsage;
    }
}
