using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using MiteZa.fsettings;
using SkiaSharp;

/// <summary>
/// Creality CXDLP print file, versions 1 to 3 (version 4 is ResinPrintFile2). All numbers are
/// big-endian. Layout: length-prefixed magic, version, printer model, layer count, resolution and
/// 64 reserved bytes; three RGB565 previews (116x116, 290x290, 290x290), each followed by CR LF;
/// the slice info (display size and layer height as UTF-16BE text, then whole-second times,
/// lift heights/speeds and PWM as 16-bit values); one 32-bit area per layer and CR LF; from version
/// 3 the software/material block; the layers (RleTileLayer); the magic again and an XOR checksum of
/// every byte before it.
/// </summary>
internal sealed class CxdlpFile : FileExporter
{
    private static readonly int[] PreviewSizes = { 116, 290, 290 };

    private const string Magic = "CXSW3DV2";

    private ushort version = 1;
    private string printerModel = string.Empty;
    private ushort layerCount;
    private ushort resolutionX;
    private ushort resolutionY;
    private byte[] reserved = new byte[64];
    private byte[][] previews = new byte[3][];
    private string displayWidth = string.Empty;
    private string displayHeight = string.Empty;
    private string layerHeightText = string.Empty;
    private ushort exposureTime;
    private ushort lightOffTime;
    private ushort bottomExposureTime;
    private ushort bottomLayers;
    private ushort bottomLiftHeight;
    private ushort bottomLiftSpeed;
    private ushort liftHeight;
    private ushort liftSpeed;
    private ushort retractSpeed;
    private ushort bottomLightPwm = 255;
    private ushort lightPwm = 255;
    private uint[] layerAreas = new uint[0];
    private string softwareName = string.Empty;
    private string materialName = string.Empty;
    /// <summary>
    /// Version 3 settings after the two names: distortion compensation (flag, thickness, focal
    /// length), XY and Z compensation (flag, value each), anti-aliasing (flag, grey min, grey
    /// max), blur (flag, level), then CR LF.
    /// </summary>
    private byte[] compensationBlock = { 0, 0, 0, 2, 0x58, 0, 4, 0x93, 0xE0, 1, 0, 0, 0, 0x03, 0xE8, 1, 1, 0xFF, 0, 2, 13, 10 };
    private uint checksum;

    /// <summary>
    /// Used when opening a file; WriteBody reads the header.
    /// </summary>
    public CxdlpFile(string fileName)
        : base(fileName)
    {
        SetIsPrepared(false);
    }

    /// <summary>
    /// Fills the header from the machine and profile. CXDLP_V3 writes version 3 with the extra
    /// software/material block, CXDLP version 1.
    /// </summary>
    public CxdlpFile(string fileName, Machine machine, PrintProfile profile, SKBitmap preview, int layers, float volumeMm3)
        : base(machine, profile, fileName)
    {
        SetIsPrepared(false);
        SetFilePath(fileName, machine.SliceFormatId.GetAttribute<UiOptionAttribute>().Description);
        version = (ushort)(machine.SliceFormatId == SliceFormat.CXDLP_V3 ? 3 : 1);
        resolutionX = (ushort)machine.PixelsX;
        resolutionY = (ushort)machine.PixelsY;
        printerModel = GetPrinterModel(machine);
        layerCount = (ushort)layers;
        for (int i = 0; i < previews.Length; i++)
        {
            using SKBitmap bitmap = SkiaHelpers.ResizeBitmap(preview, PreviewSizes[i], PreviewSizes[i]);
            previews[i] = PixelRunCodec.PackRgb555(SkiaHelpers.GetPixelBytes(bitmap, false));
        }
        displayWidth = machine.SizeX.ToString("F6", CultureInfo.InvariantCulture);
        displayHeight = machine.SizeY.ToString("F6", CultureInfo.InvariantCulture);
        layerHeightText = profile.GetLayerThicknessMm().ToString("F6", CultureInfo.InvariantCulture);
        // Times are stored in whole seconds; the profile has milliseconds.
        exposureTime = ToSeconds(profile.ExposureTime);
        lightOffTime = ToSeconds(profile.ExposureOffTimeBetweenLayers);
        bottomExposureTime = ToSeconds(profile.ExposureTimeBottom);
        bottomLayers = (ushort)profile.ExposureNrOfBottomLayers;
        // Heights in whole millimetres, speeds in mm/min as in the profile.
        bottomLiftHeight = (ushort)Math.Round(profile.ZLiftDistanceBottom);
        bottomLiftSpeed = (ushort)Math.Round(profile.ZLiftSpeedBottom);
        liftHeight = (ushort)Math.Round(profile.ZLiftDistance);
        liftSpeed = (ushort)Math.Round(profile.ZLiftSpeed);
        retractSpeed = (ushort)Math.Round(profile.ZLiftSpeedRetract);
        softwareName = System.Windows.Forms.Application.ProductName ?? string.Empty;
        materialName = profile.PName ?? string.Empty;
        compensationBlock[15] = (byte)(PrintProfile.GetSampleCount(profile.AntiAliasing) > 1 ? 1 : 0);
    }

    public int ResolutionX => resolutionX;

    public int ResolutionY => resolutionY;

    [LocalizedDescription("Version", null, null)]
    public ushort Version => version;

    [LocalizedDescription("PrinterModel", null, null)]
    public string PrinterModel => printerModel;

    [LocalizedDescription("LayerHeight", null, null)]
    public float LayerHeight => float.TryParse(layerHeightText, NumberStyles.Float, CultureInfo.InvariantCulture, out float value) ? value : 0f;

    [LocalizedDescription("ExposureTime", null, null)]
    public ushort ExposureTime { get => exposureTime; set => exposureTime = value; }

    [LocalizedDescription("BottomExposureTime", null, null)]
    public ushort BottomExposureTime { get => bottomExposureTime; set => bottomExposureTime = value; }

    [LocalizedDescription("LightOffTime", null, null)]
    public ushort LightOffTime { get => lightOffTime; set => lightOffTime = value; }

    [LocalizedDescription("BottomLayers", null, null)]
    public ushort BottomLayers { get => bottomLayers; set => bottomLayers = value; }

    [LocalizedDescription("LiftHeight", null, null)]
    public ushort LiftHeight { get => liftHeight; set => liftHeight = value; }

    [LocalizedDescription("LiftSpeed", null, null)]
    public ushort LiftSpeed { get => liftSpeed; set => liftSpeed = value; }

    [LocalizedDescription("RetractSpeed", null, null)]
    public ushort RetractSpeed { get => retractSpeed; set => retractSpeed = value; }

    private static ushort ToSeconds(float milliseconds)
    {
        return (ushort)Math.Max(0, Math.Round(milliseconds / 1000f));
    }

    /// <summary>
    /// Creality model code the printers check, known from the panel resolution; other panels get
    /// the machine name.
    /// </summary>
    private static string GetPrinterModel(Machine machine)
    {
        if (machine.PixelsX == 1620 && machine.PixelsY == 2560) return "CL-60";
        if (machine.PixelsX == 3840 && machine.PixelsY == 2400) return "CL-89";
        if (machine.PixelsX == 3840 && machine.PixelsY == 2160) return "CL-133";
        return machine.Name ?? string.Empty;
    }

    /// <summary>
    /// Each layer's area (the sum of its polygon areas times 1000, as in ResinPrintFile2) goes into
    /// the area table and the layer record.
    /// </summary>
    public override void LoadSlices(List<Layer> layers)
    {
        foreach (Layer layer in layers)
        {
            uint area = (uint)(layer.GetParts().Sum((Polygon p) => p.GetArea()) * 1000.0);
            RleTileLayer item = new RleTileLayer(Slices.Count, layer.ZMm, layer.TMm, area);
            item.AssignParts(layer.GetParts());
            Slices.Add(item);
        }
    }

    protected override void WriteHeader(Stream stream)
    {
        BinaryWriter writer = new BinaryWriter(stream);
        WriteText(writer, Magic);
        writer.WriteUInt16BigEndian(version);
        WriteText(writer, printerModel);
        writer.WriteUInt16BigEndian((ushort)Slices.Count);
        writer.WriteUInt16BigEndian(resolutionX);
        writer.WriteUInt16BigEndian(resolutionY);
        writer.Write(reserved);
        foreach (byte[] previewData in previews)
        {
            writer.Write(previewData);
            writer.Write(CbddlpDecoder.NewLineBytes());
        }
        WriteWideText(writer, displayWidth);
        WriteWideText(writer, displayHeight);
        WriteWideText(writer, layerHeightText);
        writer.WriteUInt16BigEndian(exposureTime);
        writer.WriteUInt16BigEndian(lightOffTime);
        writer.WriteUInt16BigEndian(bottomExposureTime);
        writer.WriteUInt16BigEndian(bottomLayers);
        writer.WriteUInt16BigEndian(bottomLiftHeight);
        writer.WriteUInt16BigEndian(bottomLiftSpeed);
        writer.WriteUInt16BigEndian(liftHeight);
        writer.WriteUInt16BigEndian(liftSpeed);
        writer.WriteUInt16BigEndian(retractSpeed);
        writer.WriteUInt16BigEndian(bottomLightPwm);
        writer.WriteUInt16BigEndian(lightPwm);
        // Layers are written in index order after this, so the table follows the slice order.
        foreach (Layer layer in Slices.OrderBy(s => s.LayerNrZeroBased))
        {
            writer.WriteUInt32BigEndian(((RleTileLayer)layer).GetRevision());
        }
        writer.Write(CbddlpDecoder.NewLineBytes());
        if (version >= 3)
        {
            WriteText(writer, softwareName);
            WriteText(writer, materialName);
            writer.Write(compensationBlock);
        }
    }

    /// <summary>
    /// Reads the header in the order WriteHeader writes it, leaving the stream at the first layer.
    /// </summary>
    protected override void WriteBody(Stream stream)
    {
        BinaryReader reader = new BinaryReader(stream);
        string magic = ReadText(reader);
        if (magic != Magic)
        {
            throw new InvalidDataException("Not a CXDLP file.");
        }
        version = reader.ReadUInt16BigEndian();
        printerModel = ReadText(reader);
        layerCount = reader.ReadUInt16BigEndian();
        resolutionX = reader.ReadUInt16BigEndian();
        resolutionY = reader.ReadUInt16BigEndian();
        reserved = reader.ReadBytes(64);
        for (int i = 0; i < previews.Length; i++)
        {
            int side = PreviewSizes[i];
            previews[i] = reader.ReadBytes(side * side * 2);
            reader.ReadBytes(2);
            GetBitmaps().Add(SkiaHelpers.CreateBitmapFromBytes(PixelRunCodec.ExpandRgb555RunsBigEndian(side, side, previews[i]), side, side, SKColorType.Bgra8888));
        }
        displayWidth = ReadWideText(reader);
        displayHeight = ReadWideText(reader);
        layerHeightText = ReadWideText(reader);
        exposureTime = reader.ReadUInt16BigEndian();
        lightOffTime = reader.ReadUInt16BigEndian();
        bottomExposureTime = reader.ReadUInt16BigEndian();
        bottomLayers = reader.ReadUInt16BigEndian();
        bottomLiftHeight = reader.ReadUInt16BigEndian();
        bottomLiftSpeed = reader.ReadUInt16BigEndian();
        liftHeight = reader.ReadUInt16BigEndian();
        liftSpeed = reader.ReadUInt16BigEndian();
        retractSpeed = reader.ReadUInt16BigEndian();
        bottomLightPwm = reader.ReadUInt16BigEndian();
        lightPwm = reader.ReadUInt16BigEndian();
        layerAreas = new uint[layerCount];
        for (int i = 0; i < layerCount; i++)
        {
            layerAreas[i] = reader.ReadUInt32BigEndian();
        }
        reader.ReadBytes(2);
        if (version >= 3)
        {
            softwareName = ReadText(reader);
            materialName = ReadText(reader);
            compensationBlock = reader.ReadBytes(compensationBlock.Length);
        }
        float.TryParse(displayWidth, NumberStyles.Float, CultureInfo.InvariantCulture, out float sizeX);
        float.TryParse(displayHeight, NumberStyles.Float, CultureInfo.InvariantCulture, out float sizeY);
        SetSliceGeometry(sizeX, sizeY, resolutionX, resolutionY, layerCount);
    }

    protected override void WriteLayer(Stream stream, int index)
    {
        // Z is the middle of the layer, as in the other formats.
        float height = LayerHeight;
        RleTileLayer layer = new RleTileLayer(index, 0.5f * height + index * height, height, index < layerAreas.Length ? layerAreas[index] : 0u);
        layer.WriteTo(stream, this);
        Slices.Add(layer);
    }

    /// <summary>
    /// The magic again, then the XOR of every byte written before the checksum.
    /// </summary>
    protected override void WriteFooter(Stream stream)
    {
        BinaryWriter writer = new BinaryWriter(stream);
        WriteText(writer, Magic);
        writer.Flush();
        long end = stream.Position;
        byte sum = 0;
        byte[] buffer = new byte[1 << 16];
        stream.Position = 0;
        while (stream.Position < end)
        {
            int read = stream.Read(buffer, 0, (int)Math.Min(buffer.Length, end - stream.Position));
            if (read <= 0)
            {
                break;
            }
            for (int i = 0; i < read; i++)
            {
                sum ^= buffer[i];
            }
        }
        stream.Position = end;
        checksum = sum;
        writer.WriteUInt32BigEndian(checksum);
        writer.Flush();
    }

    protected override void WriteTrailer(Stream stream)
    {
        BinaryReader reader = new BinaryReader(stream);
        ReadText(reader);
        checksum = reader.ReadUInt32BigEndian();
    }

    /// <summary>
    /// 32-bit length including the terminating zero, then the ASCII bytes and the zero.
    /// </summary>
    private static void WriteText(BinaryWriter writer, string text)
    {
        byte[] bytes = Encoding.ASCII.GetBytes(text);
        writer.WriteUInt32BigEndian((uint)bytes.Length + 1u);
        writer.Write(bytes);
        writer.Write((byte)0);
    }

    private static string ReadText(BinaryReader reader)
    {
        byte[] bytes = reader.ReadBytes((int)reader.ReadUInt32BigEndian());
        return Encoding.ASCII.GetString(bytes).TrimEnd('\0');
    }

    /// <summary>
    /// 32-bit byte length, then UTF-16BE text with no terminator.
    /// </summary>
    private static void WriteWideText(BinaryWriter writer, string text)
    {
        byte[] bytes = Encoding.BigEndianUnicode.GetBytes(text);
        writer.WriteUInt32BigEndian((uint)bytes.Length);
        writer.Write(bytes);
    }

    private static string ReadWideText(BinaryReader reader)
    {
        byte[] bytes = reader.ReadBytes((int)reader.ReadUInt32BigEndian());
        return Encoding.BigEndianUnicode.GetString(bytes);
    }
}
