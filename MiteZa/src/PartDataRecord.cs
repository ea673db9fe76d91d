/*
 * Stores one layer of a resin print file as a 36-byte table entry plus run-encoded pixel data.
 * WriteTo reads an entry and then fetches its data from DataOffset; ReadFrom writes the entry into
 * the table at dataEndOffset and the data at the current stream position. The two layer methods
 * convert between run data and pixel bytes at the print file's resolution.
 */
using System;
using System.IO;

internal sealed class PartDataRecord(int layerIndex, float z, float layerHeight, float thickness, float offset)
    : SliceDataBase(layerIndex, z, layerHeight, null)
{
    /// <summary>
    /// The bottom lies half a layer below z but never below zero; for example, z 1.0 with height
    /// 0.05 gives 0.975, and z 0.02 with height 0.1 gives 0.
    /// </summary>
    public float ZBottom = Math.Max(0f, z - 0.5f * layerHeight);

    public float Thickness = thickness;

    public float Offset = offset;

    public int DataOffset;

    public int DataLength;

    public byte[] Header;

    public override void WriteTo(Stream stream, SliceRendererBase renderer)
    {
        // Reads three floats, two ints and 16 bytes, which makes 36 bytes and matches the size of
        // each table entry.
        BinaryReader reader = new BinaryReader(stream);
        ZBottom = reader.ReadSingle();
        Thickness = reader.ReadSingle();
        Offset = reader.ReadSingle();
        DataOffset = reader.ReadInt32();
        DataLength = reader.ReadInt32();
        Header = reader.ReadBytes(16);
        long position = reader.BaseStream.Position;
        // The check is written as an offset beyond the length minus the data length, so it rejects
        // data running past the end without adding two ints that could overflow.
        if (DataOffset < 0 || DataLength < 0 ||
            DataOffset > reader.BaseStream.Length - DataLength)
            throw new InvalidDataException("Layer data lies outside the file.");
        reader.BaseStream.Position = DataOffset;
        SetSliceData(reader.ReadBytes(DataLength));
        // The stream position is restored so that the next entry can be read straight after this
        // one.
        reader.BaseStream.Position = position;
    }

    public override void ReadFrom(Stream stream, SliceRendererBase renderer)
    {
        ResinPrintFile printFile = (ResinPrintFile)renderer;
        // The layer data goes where the stream currently stands, so the caller must position it
        // before this call.
        DataOffset = (int)stream.Position;
        stream.Position = printFile.dataEndOffset +
                          LayerNrZeroBased * 36;
        BinaryWriter writer = new BinaryWriter(stream);
        writer.Write(ZBottom);
        writer.Write(Thickness);
        writer.Write(Offset);
        writer.Write(DataOffset);
        writer.Write(GetSliceData().Length);
        // These four zero ints fill the 16 bytes that follow the data length, which keeps the
        // entry at 36 bytes.
        writer.Write(0);
        writer.Write(0);
        writer.Write(0);
        writer.Write(0);
        stream.Position = DataOffset;
        // A positive seed masks the data for this layer index before it is written; otherwise the
        // data is written unchanged.
        if (printFile.Seed() > 0)
        {
            byte[] masked = ByteMasker.ApplyMask(printFile.Seed(),
                (uint)LayerNrZeroBased, GetSliceData());
            writer.Write(masked);
        }
        else
        {
            writer.Write(GetSliceData());
        }
    }

    public override byte[] EncodeLayer(SliceRendererBase renderer, byte[] data = null)
    {
        ResinPrintFile printFile = (ResinPrintFile)renderer;
        return PixelRunCodec.DecodeSpanRuns(printFile.ResolutionX, printFile.ResolutionY,
            GetSliceData());
    }

    public override void DecodeLayer(byte[] data, SliceRendererBase renderer)
    {
        ResinPrintFile printFile = (ResinPrintFile)renderer;
        SetSliceData(PixelRunCodec.EncodeVarintRuns(data, printFile.GetSliceSize().Width,
            printFile.GetSliceSize().Height));
    }
}
