/*
 * Stores one slice as six-byte run entries, each packing a 13-bit start row, a 13-bit end row, a
 * 14-bit column and an 8-bit value. WriteTo reads the big-endian revision and entry count, the
 * entry bytes and a two-byte trailer from a stream; ReadFrom writes the same layout back.
 * EncodeLayer expands the entries into a row-major ResolutionX × ResolutionY pixel array.
 * DecodeLayer turns such an array back into entries by scanning each column for runs of equal
 * non-zero pixels. Every override requires the renderer to be a CxdlpFile.
 */
using System.Collections.Generic;
using System.IO;

internal sealed class RleTileLayer : SliceDataBase
{
    uint revision;
    uint entryCount;
    byte[] lineEnding = new byte[]{13, 10};

    public RleTileLayer(int index, float height, float exposure, uint revision) : base(index, height, exposure, null)
    {
        this.SetRevision(revision);
    }

    public uint GetRevision()
    {
        return this.revision;
    }

    public void SetRevision(uint a)
    {
        this.revision = a;
    }

    public uint GetEntryCount()
    {
        return this.entryCount;
    }

    public void SetEntryCount(uint a)
    {
        this.entryCount = a;
    }

    public byte[] GetLineEnding()
    {
        return this.lineEnding;
    }

    public void SetLineEnding(byte[] a)
    {
        this.lineEnding = a;
    }

    public override void WriteTo(System.IO.Stream stream, SliceRendererBase renderer)
    {
        // The cast throws InvalidCastException for any renderer that is not a CxdlpFile.
        _ = (CxdlpFile)(object)renderer;
        System.IO.BinaryReader reader = new System.IO.BinaryReader(stream);
        this.SetRevision(BinaryExtensions.ReadUInt32BigEndian(reader));
        this.SetEntryCount(BinaryExtensions.ReadUInt32BigEndian(reader));
        // The product is computed as a long, so a count near uint.MaxValue cannot overflow before
        // the range check. On a seekable stream the size is clamped to the bytes left, so a
        // truncated file yields fewer bytes instead of a huge read.
        long dataSize = (long)this.GetEntryCount() * 6;
        if (dataSize > int.MaxValue)
        {
            throw new System.IO.InvalidDataException("Layer entry count is out of range.");
        }
        if (stream.CanSeek)
        {
            dataSize = System.Math.Min(dataSize, System.Math.Max(0L, stream.Length - stream.Position));
        }
        this.SetSliceData(reader.ReadBytes((int)dataSize));
        this.SetLineEnding(reader.ReadBytes(2));
    }

    public override void ReadFrom(System.IO.Stream stream, SliceRendererBase renderer)
    {
        _ = (CxdlpFile)(object)renderer;
        System.IO.BinaryWriter writer = new System.IO.BinaryWriter(stream);
        BinaryExtensions.WriteUInt32BigEndian(writer, this.GetRevision());
        BinaryExtensions.WriteUInt32BigEndian(writer, this.GetEntryCount());
        writer.Write(this.GetSliceData());
        writer.Write(this.GetLineEnding());
    }

    public override byte[] EncodeLayer(SliceRendererBase renderer, byte[] buffer = null)
    {
        byte[] entry = default;
        int offset = default(int), y = default(int);
        CxdlpFile file = (CxdlpFile)(object)renderer;
        // Pixels no entry covers stay zero. Entries whose column is outside the width are skipped,
        // end rows past the height are clamped, and trailing bytes short of a full entry are
        // ignored.
        byte[] pixels = new byte[file.ResolutionX * file.ResolutionY];
        entry = new byte[5];
        byte value = 0;
        for (offset = 0; offset + 6 <= this.GetSliceData().Length; offset += 6)
        {
            entry[0] = this.GetSliceData()[offset]; entry[1] = this.GetSliceData()[offset + 1]; entry[2] = this.GetSliceData()[offset + 2]; entry[3] = this.GetSliceData()[offset + 3];
            entry[4] = this.GetSliceData()[offset + 4];
            value = this.GetSliceData()[offset + 5];
            // Example: bytes 0, 80, 5, 0, 5 give start 80 >> 3 = 10, end (80 << 16 + 5 << 8) >> 6
            // masked to 13 bits = 20, and x = 5.
            ushort start = (ushort)((((entry[0] << 8) + entry[1]) >> 3) & 0x1fff);
            ushort end = (ushort)((((entry[1] << 16) + (entry[2] << 8) + entry[3])>>6)&0x1fff);
            ushort x = (ushort)(((entry[3] << 8) + entry[4]) & 0x3fff);
            if (x >= file.ResolutionX)
            {
                continue;
            }
            int last = System.Math.Min(end, file.ResolutionY - 1);
            for (y = start; y <= last; y++)
            {
                int index = x + (y * file.ResolutionX);
                pixels[index] = value;
            }
        }

        return pixels;
    }

    public override void DecodeLayer(byte[] a, SliceRendererBase renderer)
    {
        CxdlpFile file = (CxdlpFile)(object)renderer;
        int width = file.ResolutionX;
        int height = file.ResolutionY;
        System.Collections.Generic.List<byte> data = new System.Collections.Generic.List<byte>();
        uint count = 0x0;
        byte[] entry = new byte[6];
        for (ushort x = 0; x < width; x++)
        {
            int y = 0;
            int start = -1;
            byte current = 0x00, pixel;
            while (y < height)
            {
                int index = y * width + x;
                pixel = a[index];
                // A zero pixel or a change of value closes the open run, and zero never starts
                // one. A column of 0, 7, 7, 3, 0 emits rows 1–2 with value 7 and row 3 with value
                // 3.
                if (current != pixel || pixel == 0)
                {
                    if (start >= 0)
                    {
                        this.AddEntry(data, entry, (ushort)start, (ushort)(y - 1), x, current);
                        count++;
                    }
                    start = pixel == 0 ? -1 : y;
                    current = pixel;
                }
                y++;
            }
            if (start >= 0)
            {
                this.AddEntry(data, entry, (ushort)start, (ushort)(y - 1), x, current);
                count++;
            }
        }

        this.SetSliceData(data.ToArray());
        this.SetEntryCount(count++);
    }

    /// <summary>
    /// Packs start and end into 13 bits each and x into 14 bits, the inverse of the unpacking in
    /// EncodeLayer; higher bits are dropped, so rows must stay below 8192 and columns below 16384.
    /// </summary>
    void AddEntry(System.Collections.Generic.List<byte> a, byte[] d, ushort start, ushort end, ushort x, byte value)
    {
        d[0] = (byte)(start >> 0x5);
        d[1] = (byte)((start << 3) + (end >> 10));
        d[2] = (byte)(end >> 2);
        d[3] = (byte)((end << 6) + (x >> 8));
        d[4] = (byte)x;
        d[5] = value;
        for (int by = 0; by < d.Length; by++)
        {
            a.Add(d[by]);
            continue;
        }

    }
}
