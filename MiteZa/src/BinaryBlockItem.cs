/*
 * Holds one layer's slice record and its raster data, and moves both to and from a stream that has
 * a fixed table of 36-byte records plus data blocks. WriteTo reads a record and its data, and
 * ReadFrom writes them back. DecodeLayer run-encodes a pixel buffer into the slice data, and
 * EncodeLayer expands that slice data back into pixels.
 */
using System;
using System.IO;

internal sealed class BinaryBlockItem : SliceDataBase
{
    public float Offset;
    public float Width;
    public float Height;
    public int DataPosition;
    public int DataLength;
    public byte[] Header;

    public BinaryBlockItem(int index, float position, float size, float width, float height) : base(index, position, size, null)
    {
        // The layer's centre minus half its size, clamped at zero; position 0.1 and size 0.05 give
        // 0.075.
        Offset = Math.Max(0f, position - 0.5f * size);
        Width = width;
        Height = height;
    }

    public override void WriteTo(Stream stream, SliceRendererBase parent_)
    {
        BinaryReader reader = new BinaryReader(stream);
        Offset = reader.ReadSingle();
        Width = reader.ReadSingle();
        Height = reader.ReadSingle();
        DataPosition = reader.ReadInt32();
        DataLength = reader.ReadInt32();
        // The record is 36 bytes: 4+4+4 floats, 4+4 ints and 16 header bytes.
        Header = reader.ReadBytes(16);
        long position = reader.BaseStream.Position;
        // Jump to the data block, then restore the position so the next record read starts at the
        // following entry.
        reader.BaseStream.Position = DataPosition;
        SetSliceData(reader.ReadBytes(DataLength));
        reader.BaseStream.Position = position;
    }

    public override void ReadFrom(Stream stream, SliceRendererBase parent_)
    {
        PrintJobFile parent = (PrintJobFile)parent_;
        // The data goes wherever the stream currently is; the record goes into the table slot for
        // this layer, so layer 2 lands at DataEndOffset + 72.
        DataPosition = (int)stream.Position;
        stream.Position = parent.DataEndOffset + LayerNrZeroBased * 36;
        BinaryWriter writer = new BinaryWriter(stream);
        writer.Write(Offset);
        writer.Write(Width);
        writer.Write(Height);
        writer.Write(DataPosition);
        writer.Write(GetSliceData().Length);
        // Four zero ints fill the 16 header bytes, keeping each record at 36 bytes.
        writer.Write(0);
        writer.Write(0);
        writer.Write(0);
        writer.Write(0);

        stream.Position = DataPosition;
        writer.Write(GetSliceData());
    }

    public override byte[] EncodeLayer(SliceRendererBase parent, byte[] data = null)
    {
        PrintJobFile realparent = (PrintJobFile)parent;
        return PixelRunCodec.DecodeByteRuns(realparent.ResolutionX, realparent.ResolutionY, GetSliceData());
    }

    public override void DecodeLayer(byte[] byteArray, SliceRendererBase parent_)
    {
        PrintJobFile parent = (PrintJobFile)parent_;
        // Layer 3 with LayerHeight 0.05 gets Offset 0.15.
        this.Offset = LayerNrZeroBased * parent.LayerHeight;
        // Width and Height carry the exposure and light-off times, with bottom layers taking the
        // bottom values.
        if (LayerNrZeroBased < parent.BottomLayers)
        {
            Width = parent.BottomExposureTime;
            Height = parent.BottomLightOffDelay;
        }
        else
        {
            Width = parent.ExposureTime;
            Height = parent.LightOffDelay;
        }
        SetSliceData(PixelRunCodec.EncodeLineRuns(byteArray, parent.ResolutionX, parent.ResolutionY));
    }
}
