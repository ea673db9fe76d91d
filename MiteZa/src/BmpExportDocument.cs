using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MiteZa.fsettings;
using SkiaSharp;

/// <summary>
/// Writes each layer as its own 1-bit BMP file in the target folder; the BMP sibling of
/// SliceExportDocument. Reversed formats write lit pixels as 0 and the background as 1.
/// </summary>
sealed class BmpExportDocument : SliceRendererBase
{
    private readonly bool reversed;

    public BmpExportDocument(string path, Machine machine, PrintProfile profile, SKBitmap glyph, int i, float pixelSize)
        : base(machine, profile, path)
    {
        this.SetIsPrepared(true);
        this.SliceCount = i;
        this.reversed = machine.SliceFormatId == SliceFormat.Bmp1_Reversed;
        // 1-bit output has no grey levels, so anti-aliasing is turned off.
        this.SetSampleCount(AntiAliasingSamples.None);
    }

    public bool IsReversed() => this.reversed;

    public override string GetFormatName() => this.FilePath;

    public override void LoadSlices(List<Layer> file)
    {
        foreach (Layer layer in file)
        {
            var slice = new BmpImageCodec(this.Slices.Count, layer.ZMm, layer.TMm, null);
            slice.AssignParts(layer.GetParts());
            Slices.Add(slice);
        }
    }

    protected override void ProcessLayer(int layerIndex)
    {
        var slice = (BmpImageCodec)this.Slices.FirstOrDefault(s => s.LayerNrZeroBased == layerIndex);
        if (slice == null)
        {
            return;
        }
        if (slice.Filename == null)
        {
            slice.Filename = slice.ExpandPlaceholders(this.GetSliceFileName(), this);
        }
        using (var fileStream = new FileStream(this.FilePath + FileSystemUtils.GetDirectorySeparator() + slice.Filename, FileMode.Create))
        {
            slice.ReadFrom(fileStream, this);
        }
    }
}

/// <summary>
/// One layer kept as the bytes of a bottom-up 1-bit BMP (black/white palette, rows padded to 4
/// bytes), converted to and from one byte per pixel (lit = 255).
/// </summary>
internal sealed class BmpImageCodec : SliceDataBase
{
    private const int HeaderSize = 14 + 40 + 8;

    public BmpImageCodec(int layerNr, float zMm, float tMm, string name = null) : base(layerNr, zMm, tMm, name)
    {
    }

    public override string ExpandPlaceholders(string text, PrintJob job) =>
        base.ExpandPlaceholders(text, job) + "." + SliceFormat.Bmp1.GetAttribute<UiOptionAttribute>().Description;

    public override void WriteTo(Stream stream, SliceRendererBase renderer)
    {
        using (var buffer = new MemoryStream())
        {
            stream.CopyTo(buffer);
            this.SetSliceData(buffer.ToArray());
        }
    }

    public override void ReadFrom(Stream stream, SliceRendererBase renderer) => stream.Write(this.GetSliceData(), 0, this.GetSliceData().Length);

    public override byte[] EncodeLayer(SliceRendererBase renderer, byte[] pixels = null)
    {
        byte[] data = this.GetSliceData();
        int width = BitConverter.ToInt32(data, 18), height = BitConverter.ToInt32(data, 22), stride = (width + 31) / 32 * 4;
        pixels = pixels ?? new byte[width * height];
        bool reversed = ((BmpExportDocument)renderer).IsReversed();
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
                pixels[y * width + x] = ((data[HeaderSize + (height - 1 - y) * stride + x / 8] & (128 >> x % 8)) != 0) != reversed ? (byte)255 : (byte)0;
        return pixels;
    }

    public override void DecodeLayer(byte[] pixels, SliceRendererBase renderer)
    {
        int width = renderer.GetSliceSize().Start, height = renderer.GetSliceSize().End, stride = (width + 31) / 32 * 4;
        // Pixels per metre from the renderer's pixels per inch.
        int ppmX = (int)(renderer.GetPixelDensity().VectorX / 0.0254f), ppmY = (int)(renderer.GetPixelDensity().VectorY / 0.0254f);
        bool reversed = ((BmpExportDocument)renderer).IsReversed();
        var data = new byte[HeaderSize + stride * height];
        var header = new BinaryWriter(new MemoryStream(data));
        header.Write((byte)'B'); header.Write((byte)'M'); header.Write(data.Length); header.Write(0); header.Write(HeaderSize);
        header.Write(40); header.Write(width); header.Write(height); header.Write((short)1); header.Write((short)1);
        header.Write(0); header.Write(stride * height); header.Write(ppmX); header.Write(ppmY); header.Write(2); header.Write(0);
        header.Write(0); header.Write(0x00FFFFFF);
        // Rows are stored bottom-up, pixels most significant bit first; a lit pixel (127 or more)
        // sets its bit, or clears it when reversed.
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
                if ((pixels[y * width + x] >= 127) != reversed)
                    data[HeaderSize + (height - 1 - y) * stride + x / 8] |= (byte)(128 >> x % 8);
        this.SetSliceData(data);
    }
}
