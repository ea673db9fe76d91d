/*
 * Writes and parses a resin printer slice file. The file holds a binary header with two run-length
 * colour previews, a zero-filled 40-byte-per-layer table, the layer data, and a big-endian CRC-32
 * over the whole file. The machine-and-profile constructor fills the header fields. WriteHeader
 * emits them in a fixed order, WriteLayer appends each layer and records it in Slices, and
 * WriteFooter hashes everything already in the stream. WriteBody reads the same layout back,
 * checks the trailing CRC before the previews, decodes both previews into bitmaps and sets the
 * slice geometry. The field order in WriteHeader and WriteBody must match exactly, because the
 * file has no field tags.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using MiteZa.fsettings;
using SkiaSharp;

internal sealed class ResinPrintFile2 : FileExporter
{
    /// <summary>
    /// Preview sizes in pixels, read through ArraySize: index 0 is the 120×120 preview, index 1 the
    /// 300×300 one.
    /// </summary>
    private readonly SKSizeI[] Sizes = { new SKSizeI(120, 120), new SKSizeI(300, 300) };
    /// <summary>
    /// Length prefix for HeaderValueField, which is padded to exactly 9 bytes. WriteHeader writes
    /// this number big-endian and then the bytes. WriteBody reads the number back and then reads
    /// that many bytes, so the two must agree.
    /// </summary>
    private uint HeaderSizeField = 9u;
    private byte[] HeaderValueField = TextUtils.PadToBytes(StringPool.GetString(313565019), 9, 0);
    private ushort VersionField = 4;
    /// <summary>
    /// Same pairing as the header value: 7 matches the padded default model bytes. The machine
    /// constructor replaces both, taking the size from the actual array length.
    /// </summary>
    private uint PrinterModelSizeField = 7u;
    private byte[] PrinterModelField = TextUtils.PadToBytes(StringPool.GetString(313565002), 7, 0);
    /// <summary>
    /// Resolution, display size, heights and counts stay zero until the machine constructor or
    /// WriteBody sets them.
    /// </summary>
    private ushort ResolutionXField;
    private ushort ResolutionYField;
    private float DisplayWidthField;
    private float DisplayHeightField;
    private float DisplayDepthField;
    private float PrintHeightField;
    private float LayerHeightField;
    private uint BottomLayerCountField;
    private uint Uint1Field;
    /// <summary>
    /// Byte offset where the reserved layer table starts. The machine constructor computes it from
    /// the fixed header size plus the variable-length model and preview blocks.
    /// </summary>
    private uint LayerDefinitionAddressField;
    private uint LayerCountField;
    private uint Uint2Field;
    private uint PrintTimeField;
    private uint ProjectorTypeField;
    private uint Uint3Field;
    private uint Uint4Field;
    /// <summary>
    /// Defaults for a header built without a profile: anti-aliasing level 1 and both light PWM
    /// values at 255, the largest value one byte holds.
    /// </summary>
    private uint AntiAliasLevelField = 1u;
    private ushort LightPwmField = 255;
    private ushort BottomLightPwmField = 255;
    private uint EncryptionKeyField;
    private uint Uint5Field;
    private uint Uint6Field;
    private float Float1Field;
    private float Float2Field;
    private float Float3Field;
    private uint Preview1WidthField;
    private uint Preview1HeightField;
    private uint Preview1Unknown1Field;
    private uint Preview1DataSizeField;
    private uint Preview1Unknown2Field;
    private uint Preview1Unknown3Field;
    private uint Preview1Unknown4Field;
    private uint Preview1Unknown5Field;
    private byte[] Preview1Data;
    private uint Preview2WidthField;
    private uint Preview2HeightField;
    private uint Preview2Unknown1Field;
    private uint Preview2DataSizeField;
    private uint Preview2Unknown2Field;
    private uint Preview2Unknown3Field;
    private uint Preview2Unknown4Field;
    private uint Preview2Unknown5Field;
    private byte[] Preview2Data;
    private float Float4Field;
    private float Float5Field;
    private float Float6Field;
    private float Float7Field;
    private float Float8Field;
    private float Float9Field;
    private float Float10Field;
    private float Float11Field;
    private float Float12Field;
    private float Float13Field;
    private uint Uint7Field;
    private float Float14Field;
    private float Float15Field;
    private uint Uint8Field;
    private uint Uint9Field;
    private uint Uint10Field;
    private uint Uint11Field;
    private float Float16Field;
    private float Float17Field;
    private float Float18Field;
    private float Float19Field;
    private float Float20Field;
    private float Float21Field;
    private float Float22Field;
    private uint Uint12Field;
    /// <summary>
    /// Whole minutes since the Unix epoch in UTC, truncated by the cast. For example, 90.7 elapsed
    /// minutes are stored as 90.
    /// </summary>
    private uint TimestampField = (uint)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMinutes;
    private uint Uint13Field = 1u;
    private uint Uint14Field = 17170480u;
    private float Float23Field;
    private float Float24Field;
    private float Float25Field;
    private float Float26Field;
    private float Float27Field;
    private uint Uint15Field;
    private uint Uint16Field;
    private uint Uint17Field;

    /// <summary>
    /// Leaves every header field at its initializer. WriteBody is what replaces them with values
    /// parsed from a stream.
    /// </summary>
    public ResinPrintFile2(string c) : base(c) { }

    /// <summary>
    /// Fills the header from the machine and profile for writing (CXDLP_V4). The two previews are
    /// run-length RGB555 at the sizes in Sizes, the form WriteBody expands. The layer table of 40
    /// bytes per layer starts right after the header fields, where WriteHeader reserves it.
    /// </summary>
    public ResinPrintFile2(string fileName, Machine machine, PrintProfile profile, SKBitmap preview, int layerCount, float volumeMm3)
        : base(machine, profile, fileName)
    {
        SetIsPrepared(false);
        SetFilePath(fileName, machine.SliceFormatId.GetAttribute<UiOptionAttribute>().Description);
        // PrinterModelSize is taken from the padded array that is actually written, so the length
        // prefix matches the bytes that follow it.
        PrinterModel = TextUtils.PadToBytes(GetPrinterModelName(machine), -1, 0);
        PrinterModelSize = (uint)PrinterModel.Length;
        ResolutionX = (ushort)machine.PixelsX;
        ResolutionY = (ushort)machine.PixelsY;
        DisplayWidth = machine.SizeX;
        DisplayHeight = machine.SizeY;
        DisplayDepth = machine.SizeZ;
        // PrintHeight is the layer count times the thickness. For example, 200 layers of 0.05 mm
        // give 10 mm.
        LayerHeight = profile.GetLayerThicknessMm();
        PrintHeight = layerCount * LayerHeight;
        BottomLayerCount = (uint)profile.ExposureNrOfBottomLayers;
        LayerCount = (uint)layerCount;
        PrintTime = (uint)profile.CalculatePrintSeconds(machine, layerCount);
        ProjectorType = 1u;
        // AntiAliasLevel holds the sample count for the profile's anti-aliasing setting, not the
        // setting itself.
        AntiAliasLevel = (uint)PrintProfile.GetSampleCount(profile.AntiAliasing);
        // Never zero, so the layers are always scrambled as in the CTB writer.
        EncryptionKey = (uint)RandomUtil.RandomBetween(100, 10000000);
        // Each preview is resized to its target size, encoded, and the resized bitmap is disposed
        // as the using block ends. The source preview is left to the caller.
        using (SKBitmap bitmap = SkiaHelpers.ResizeBitmap(preview, ArraySize[0].Width, ArraySize[0].Height))
        {
            Preview1Data = PixelRunCodec.EncodeRgb555Stream(ArraySize[0].Width, ArraySize[0].Height, SkiaHelpers.GetPixelBytes(bitmap, false));
        }
        using (SKBitmap bitmap = SkiaHelpers.ResizeBitmap(preview, ArraySize[1].Width, ArraySize[1].Height))
        {
            Preview2Data = PixelRunCodec.EncodeRgb555Stream(ArraySize[1].Width, ArraySize[1].Height, SkiaHelpers.GetPixelBytes(bitmap, false));
        }
        // Widths and heights come from the same Sizes entries used for encoding, so a reader
        // expanding the runs uses the dimensions they were made with.
        Preview1Width = (uint)ArraySize[0].Width;
        Preview1Height = (uint)ArraySize[0].Height;
        Preview1DataSize = (uint)Preview1Data.Length;
        Preview2Width = (uint)ArraySize[1].Width;
        Preview2Height = (uint)ArraySize[1].Height;
        // Both data sizes are the lengths of the encoded arrays, and the layer table address
        // computed next adds them. They must therefore be set before it. For example, with a
        // 7-byte model and previews of 5000 and 20000 bytes, the table starts at 319 + 7 + 25000 =
        // 25326. The 319 assumes HeaderValue keeps its 9 bytes.
        Preview2DataSize = (uint)Preview2Data.Length;
        // WriteHeader writes 319 bytes of fixed-size fields besides the printer model and the two
        // preview data blocks; the layer table follows them.
        LayerDefinitionAddress = 319u + PrinterModelSize + Preview1DataSize + Preview2DataSize;
    }

    #region File Format Variables

    private static byte[] EoL => [13, 10];

    /// <summary>
    /// Alias for Sizes; indexes 0 and 1 select the small and large preview.
    /// </summary>
    private SKSizeI[] ArraySize => this.Sizes;

    /// <summary>
    /// One of only three header values written and read big-endian; the others use BinaryWriter's
    /// little-endian order.
    /// </summary>
    [LocalizedDescription("HeaderSize", null, null)]
    public uint HeaderSize
    {
        get => this.HeaderSizeField;
        set => this.HeaderSizeField = value;
    }

    [LocalizedDescription("HeaderValue", null, null)]
    public byte[] HeaderValue
    {
        get => this.HeaderValueField;
        set => this.HeaderValueField = value;
    }

    [LocalizedDescription("Version", null, null)]
    public ushort Version
    {
        get => this.VersionField;
        set => this.VersionField = value;
    }

    /// <summary>
    /// Must equal PrinterModel's length. WriteBody uses it to decide how many model bytes to read,
    /// so a mismatch shifts every later field.
    /// </summary>
    [LocalizedDescription("PrinterModelSize", null, null)]
    public uint PrinterModelSize
    {
        get => this.PrinterModelSizeField;
        set => this.PrinterModelSizeField = value;
    }

    [LocalizedDescription("PrinterModel", null, null)]
    public byte[] PrinterModel
    {
        get => this.PrinterModelField;
        set => this.PrinterModelField = value;
    }

    [LocalizedDescription("ResolutionX", null, null)]
    public ushort ResolutionX
    {
        get => this.ResolutionXField;
        set => this.ResolutionXField = value;
    }

    [LocalizedDescription("ResolutionY", null, null)]
    public ushort ResolutionY
    {
        get => this.ResolutionYField;
        set => this.ResolutionYField = value;
    }

    [LocalizedDescription("DisplayWidth", null, null)]
    public float DisplayWidth
    {
        get => this.DisplayWidthField;
        set => this.DisplayWidthField = value;
    }

    [LocalizedDescription("DisplayHeight", null, null)]
    public float DisplayHeight
    {
        get => this.DisplayHeightField;
        set => this.DisplayHeightField = value;
    }

    [LocalizedDescription("DisplayHeight", null, null)]
    public float DisplayDepth
    {
        get => this.DisplayDepthField;
        set => this.DisplayDepthField = value;
    }

    [LocalizedDescription("PrintHeight", null, null)]
    public float PrintHeight
    {
        get => this.PrintHeightField;
        set => this.PrintHeightField = value;
    }

    [LocalizedDescription("LayerHeight", null, null)]
    public float LayerHeight
    {
        get => this.LayerHeightField;
        set => this.LayerHeightField = value;
    }

    [LocalizedDescription("Bottom layer count", null, null)]
    public uint BottomLayerCount
    {
        get => this.BottomLayerCountField;
        set => this.BottomLayerCountField = value;
    }

    /// <summary>
    /// Header slots without a named meaning are kept as properties so that each position in the
    /// layout has a value. A constructed file writes zero for them unless an initializer gives
    /// another value.
    /// </summary>
    private uint Uint1 { get => this.Uint1Field; set => this.Uint1Field = value; }

    /// <summary>
    /// Written as part of the header. The constructor's computed value must point at the bytes
    /// WriteHeader reserves right after the last header field.
    /// </summary>
    [LocalizedDescription("Layer definition address", null, null)]
    public uint LayerDefinitionAddress
    {
        get => this.LayerDefinitionAddressField;
        set => this.LayerDefinitionAddressField = value;
    }

    /// <summary>
    /// Also sets the size of the reserved table: WriteHeader writes LayerCount × 40 zero bytes, and
    /// WriteBody skips the same amount.
    /// </summary>
    [LocalizedDescription("LayerCount", null, null)]
    public uint LayerCount
    {
        get => this.LayerCountField;
        set => this.LayerCountField = value;
    }
    private uint Uint2 { get => this.Uint2Field; set => this.Uint2Field = value; }

    [LocalizedDescription("PrintTime", null, null)]
    public uint PrintTime
    {
        get => this.PrintTimeField;
        set => this.PrintTimeField = value;
    }

    [LocalizedDescription("ProjectorType", null, null)]
    public uint ProjectorType
    {
        get => this.ProjectorTypeField;
        set => this.ProjectorTypeField = value;
    }
    private uint Uint3 { get => this.Uint3Field; set => this.Uint3Field = value; }

    private uint Uint4 { get => this.Uint4Field; set => this.Uint4Field = value; }

    [LocalizedDescription("AntiAliasLevel", null, null)]
    public uint AntiAliasLevel
    {
        get => this.AntiAliasLevelField;
        set => this.AntiAliasLevelField = value;
    }

    [LocalizedDescription("LightPwm", null, null)]
    public ushort LightPwm
    {
        get => this.LightPwmField;
        set => this.LightPwmField = value;
    }

    [LocalizedDescription("BottomLightPWM", null, null)]
    public ushort BottomLightPwm
    {
        get => this.BottomLightPwmField;
        set => this.BottomLightPwmField = value;
    }

    [LocalizedDescription("Encryption Key", null, null)]
    public uint EncryptionKey
    {
        get => this.EncryptionKeyField;
        set => this.EncryptionKeyField = value;
    }

    private uint Uint5 { get => this.Uint5Field; set => this.Uint5Field = value; }
    private uint Uint6 { get => this.Uint6Field; set => this.Uint6Field = value; }
    private float Float1 { get => this.Float1Field; set => this.Float1Field = value; }
    private float Float2 { get => this.Float2Field; set => this.Float2Field = value; }
    private float Float3 { get => this.Float3Field; set => this.Float3Field = value; }

    /// <summary>
    /// Preview block header: width, height, four opaque slots and the encoded data length. It is
    /// written right before the encoded bytes and read back in the same order.
    /// </summary>
    private uint Preview1Width { get => this.Preview1WidthField; set => this.Preview1WidthField = value; }
    private uint Preview1Height { get => this.Preview1HeightField; set => this.Preview1HeightField = value; }
    private uint Preview1Unknown1 { get => this.Preview1Unknown1Field; set => this.Preview1Unknown1Field = value; }
    /// <summary>
    /// Byte length of the run-length data, not the pixel count. WriteBody reads exactly this many
    /// bytes before expanding them.
    /// </summary>
    private uint Preview1DataSize { get => this.Preview1DataSizeField; set => this.Preview1DataSizeField = value; }
    private uint Preview1Unknown2 { get => this.Preview1Unknown2Field; set => this.Preview1Unknown2Field = value; }
    private uint Preview1Unknown3 { get => this.Preview1Unknown3Field; set => this.Preview1Unknown3Field = value; }
    private uint Preview1Unknown4 { get => this.Preview1Unknown4Field; set => this.Preview1Unknown4Field = value; }
    private uint Preview1Unknown5 { get => this.Preview1Unknown5Field; set => this.Preview1Unknown5Field = value; }

    private uint Preview2Width { get => this.Preview2WidthField; set => this.Preview2WidthField = value; }
    private uint Preview2Height { get => this.Preview2HeightField; set => this.Preview2HeightField = value; }
    private uint Preview2Unknown1 { get => this.Preview2Unknown1Field; set => this.Preview2Unknown1Field = value; }
    private uint Preview2DataSize { get => this.Preview2DataSizeField; set => this.Preview2DataSizeField = value; }
    private uint Preview2Unknown2 { get => this.Preview2Unknown2Field; set => this.Preview2Unknown2Field = value; }
    private uint Preview2Unknown3 { get => this.Preview2Unknown3Field; set => this.Preview2Unknown3Field = value; }
    private uint Preview2Unknown4 { get => this.Preview2Unknown4Field; set => this.Preview2Unknown4Field = value; }
    private uint Preview2Unknown5 { get => this.Preview2Unknown5Field; set => this.Preview2Unknown5Field = value; }

    private float Float4 { get => this.Float4Field; set => this.Float4Field = value; }
    private float Float5 { get => this.Float5Field; set => this.Float5Field = value; }
    private float Float6 { get => this.Float6Field; set => this.Float6Field = value; }
    private float Float7 { get => this.Float7Field; set => this.Float7Field = value; }
    private float Float8 { get => this.Float8Field; set => this.Float8Field = value; }
    private float Float9 { get => this.Float9Field; set => this.Float9Field = value; }
    private float Float10 { get => this.Float10Field; set => this.Float10Field = value; }
    private float Float11 { get => this.Float11Field; set => this.Float11Field = value; }
    private float Float12 { get => this.Float12Field; set => this.Float12Field = value; }
    private float Float13 { get => this.Float13Field; set => this.Float13Field = value; }
    private uint Uint7 { get => this.Uint7Field; set => this.Uint7Field = value; }
    private float Float14 { get => this.Float14Field; set => this.Float14Field = value; }
    private float Float15 { get => this.Float15Field; set => this.Float15Field = value; }
    private uint Uint8 { get => this.Uint8Field; set => this.Uint8Field = value; }
    private uint Uint9 { get => this.Uint9Field; set => this.Uint9Field = value; }
    private uint Uint10 { get => this.Uint10Field; set => this.Uint10Field = value; }
    private uint Uint11 { get => this.Uint11Field; set => this.Uint11Field = value; }
    private float Float16 { get => this.Float16Field; set => this.Float16Field = value; }
    private float Float17 { get => this.Float17Field; set => this.Float17Field = value; }
    private float Float18 { get => this.Float18Field; set => this.Float18Field = value; }
    private float Float19 { get => this.Float19Field; set => this.Float19Field = value; }
    private float Float20 { get => this.Float20Field; set => this.Float20Field = value; }
    private float Float21 { get => this.Float21Field; set => this.Float21Field = value; }
    private float Float22 { get => this.Float22Field; set => this.Float22Field = value; }
    private uint Uint12 { get => this.Uint12Field; set => this.Uint12Field = value; }
    private uint Timestamp { get => this.TimestampField; set => this.TimestampField = value; }

    private string ConvertToDate()
    {
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(Timestamp).ToString(StringPool.GetString(313563285));
    }

    private uint Uint13 { get => this.Uint13Field; set => this.Uint13Field = value; }
    private uint Uint14 { get => this.Uint14Field; set => this.Uint14Field = value; }
    private float Float23 { get => this.Float23Field; set => this.Float23Field = value; }
    private float Float24 { get => this.Float24Field; set => this.Float24Field = value; }
    private float Float25 { get => this.Float25Field; set => this.Float25Field = value; }
    private float Float26 { get => this.Float26Field; set => this.Float26Field = value; }
    private float Float27 { get => this.Float27Field; set => this.Float27Field = value; }
    private uint Uint15 { get => this.Uint15Field; set => this.Uint15Field = value; }
    private uint Uint16 { get => this.Uint16Field; set => this.Uint16Field = value; }
    private uint Uint17 { get => this.Uint17Field; set => this.Uint17Field = value; }
    #endregion

    /// <summary>
    /// Resolves the model name written into the header. A machine custom value with the matching
    /// variable name takes precedence, and the first match wins. Otherwise the name is checked
    /// against two prefixes. A name starting with neither maps to one of two fixed names, chosen by
    /// whether it contains a marker string. A name with either prefix is cut to its first
    /// space-separated word; for example, "Alpha Beta" gives "Alpha".
    /// </summary>
    private string GetPrinterModelName(Machine machine)
    {
        // With no custom values list the lookup is skipped and the decision rests on machine.Name
        // alone.
        if (machine.customvalues != null)
        {
            MachineCustomValues customValue = machine.customvalues.FirstOrDefault(v => v.VVariableName.Equals(StringPool.GetString(313565036)));
            if (customValue != null)
            {
                return customValue.VDefaultValue;
            }
        }

        string modelName = machine.Name;
        if (!machine.Name.StartsWith(StringPool.GetString(313564938)) && !machine.Name.StartsWith(StringPool.GetString(313564928)))
        {
            return machine.Name.Contains(StringPool.GetString(313563348))
                ? StringPool.GetString(313563329)
                : StringPool.GetString(313563299);
        }

        // RemoveEmptyEntries drops runs of spaces, so leading or doubled spaces do not yield an
        // empty first word. If no word remains, the full name is returned unchanged.
        string[] parts = modelName.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length != 0)
        {
            modelName = parts[0];
        }
        return modelName;
    }

    /// <summary>
    /// Turns each slice into an ExposureLayer and appends it to Slices. Each layer's index is the
    /// number of slices already held, so indices continue from any earlier contents.
    /// </summary>
    public override void LoadSlices(List<Layer> image)
    {
        uint exposureTimer = 0u;
        foreach (var image2 in image)
        {
            var count = Slices.Count;
            // The area value is computed only for layers with parts. A layer without parts reuses
            // the value from the previous layer, and the first one gets zero.
            if (image2.GetParts().Count > 0)
            {
                // Total polygon area times 1000, truncated to an integer. For example, parts of
                // 2.5 and 1.25 give 3.75 → 3750.
                exposureTimer = (uint)(image2.GetParts().Sum((Polygon w) => w.GetArea()) * 1000.0);
            }
            var item = new ExposureLayer(count, image2.ZMm, image2.TMm, exposureTimer, image2.ExposureTimeSeconds, PrintSession.GetCurrentPrintProfile());
            item.AssignParts(image2.GetParts());
            Slices.Add(item);
        }
    }

    /// <summary>
    /// Emits the header in the exact order WriteBody reads it, then reserves the layer table. The
    /// writer is not disposed, because disposing a BinaryWriter closes the stream that later steps
    /// keep writing to.
    /// </summary>
    protected override void WriteHeader(Stream stream)
    {
        BinaryWriter binaryWriter = new BinaryWriter(stream);
        // HeaderSize, Version and PrinterModelSize go out big-endian through the extension
        // helpers. Every field after the model uses BinaryWriter's native little-endian order.
        BinaryExtensions.WriteUInt32BigEndian(binaryWriter, HeaderSize);
        binaryWriter.Write(HeaderValue);
        BinaryExtensions.WriteUInt16BigEndian(binaryWriter, Version);
        BinaryExtensions.WriteUInt32BigEndian(binaryWriter, PrinterModelSize);
        binaryWriter.Write(PrinterModel);
        binaryWriter.Write(ResolutionX);
        binaryWriter.Write(ResolutionY);
        binaryWriter.Write(DisplayWidth);
        binaryWriter.Write(DisplayHeight);
        binaryWriter.Write(DisplayDepth);
        binaryWriter.Write(PrintHeight);
        binaryWriter.Write(LayerHeight);
        binaryWriter.Write(BottomLayerCount);
        binaryWriter.Write(Uint1);
        binaryWriter.Write(LayerDefinitionAddress);
        binaryWriter.Write(LayerCount);
        binaryWriter.Write(Uint2);
        binaryWriter.Write(PrintTime);
        binaryWriter.Write(ProjectorType);
        binaryWriter.Write(Uint3);
        binaryWriter.Write(Uint4);
        binaryWriter.Write(AntiAliasLevel);
        binaryWriter.Write(LightPwm);
        binaryWriter.Write(BottomLightPwm);
        binaryWriter.Write(EncryptionKey);
        binaryWriter.Write(Uint5);
        binaryWriter.Write(Uint6);
        binaryWriter.Write(Float1);
        binaryWriter.Write(Float2);
        binaryWriter.Write(Float3);
        binaryWriter.Write(Preview1Width);
        binaryWriter.Write(Preview1Height);
        binaryWriter.Write(Preview1Unknown1);
        binaryWriter.Write(Preview1DataSize);
        binaryWriter.Write(Preview1Unknown2);
        binaryWriter.Write(Preview1Unknown3);
        binaryWriter.Write(Preview1Unknown4);
        binaryWriter.Write(Preview1Unknown5);
        // The raw encoded preview follows its eight-field block header with no padding, so the
        // next block starts exactly Preview1DataSize bytes later.
        binaryWriter.Write(Preview1Data);
        binaryWriter.Write(Preview2Width);
        binaryWriter.Write(Preview2Height);
        binaryWriter.Write(Preview2Unknown1);
        binaryWriter.Write(Preview2DataSize);
        binaryWriter.Write(Preview2Unknown2);
        binaryWriter.Write(Preview2Unknown3);
        binaryWriter.Write(Preview2Unknown4);
        binaryWriter.Write(Preview2Unknown5);
        binaryWriter.Write(Preview2Data);
        binaryWriter.Write(Float4);
        binaryWriter.Write(Float5);
        binaryWriter.Write(Float6);
        binaryWriter.Write(Float7);
        binaryWriter.Write(Float8);
        binaryWriter.Write(Float9);
        binaryWriter.Write(Float10);
        binaryWriter.Write(Float11);
        binaryWriter.Write(Float12);
        binaryWriter.Write(Float13);
        binaryWriter.Write(Uint7);
        binaryWriter.Write(Float14);
        binaryWriter.Write(Float15);
        binaryWriter.Write(Uint8);
        binaryWriter.Write(Uint9);
        binaryWriter.Write(Uint10);
        binaryWriter.Write(Uint11);
        binaryWriter.Write(Float16);
        binaryWriter.Write(Float17);
        binaryWriter.Write(Float18);
        binaryWriter.Write(Float19);
        binaryWriter.Write(Float20);
        binaryWriter.Write(Float21);
        binaryWriter.Write(Float22);
        binaryWriter.Write(Uint12);
        binaryWriter.Write(Timestamp);
        binaryWriter.Write(Uint13);
        binaryWriter.Write(Uint14);
        binaryWriter.Write(Float23);
        binaryWriter.Write(Float24);
        binaryWriter.Write(Float25);
        binaryWriter.Write(Float26);
        binaryWriter.Write(Float27);
        binaryWriter.Write(Uint15);
        binaryWriter.Write(Uint16);
        binaryWriter.Write(Uint17);
        // Zero-filled placeholder of 40 bytes per layer. For example, 1000 layers reserve 40000
        // bytes. It begins at LayerDefinitionAddress only if the computed address matches the
        // bytes written before it.
        byte[] arr = new byte[LayerCount * 40];
        binaryWriter.Write(arr);
    }

    /// <summary>
    /// Appends a big-endian CRC of every byte already in the stream. The stream must be readable
    /// and seekable, since crc32_get rewinds to the start and reads to the end.
    /// </summary>
    protected override void WriteFooter(Stream stream)
    {
        BinaryWriter binaryWriter = new BinaryWriter(stream);
        // EndOffset 0 covers the whole stream, and CanSeek false leaves the position at the end,
        // where the checksum is written next.
        var crc = crc32_get(stream, false, 0);
        BinaryExtensions.WriteUInt32BigEndian(binaryWriter, crc);
    }

    /// <summary>
    /// Parses a file rather than writing one. It reads the header fields in WriteHeader's order,
    /// with the same three big-endian values. It checks the trailing CRC once the fixed fields
    /// before the previews are read, then decodes both previews into Bgra8888 bitmaps. Finally it
    /// skips the layer table and passes display size, resolution and layer count to
    /// SetSliceGeometry.
    /// </summary>
    protected override void WriteBody(Stream _stream)
    {
        BinaryReader binaryReader = new BinaryReader(_stream);

        HeaderSize = BinaryExtensions.ReadUInt32BigEndian(binaryReader);
        // Each variable-length read goes through GetAvailableLength. A length prefix larger than
        // the bytes left throws EndOfStreamException instead of returning a short array.
        HeaderValue = binaryReader.ReadBytes(GetAvailableLength(binaryReader, HeaderSize));

        Version = BinaryExtensions.ReadUInt16BigEndian(binaryReader);

        PrinterModelSize = BinaryExtensions.ReadUInt32BigEndian(binaryReader);
        PrinterModel = binaryReader.ReadBytes(GetAvailableLength(binaryReader, PrinterModelSize));

        ResolutionX = binaryReader.ReadUInt16();
        ResolutionY = binaryReader.ReadUInt16();

        DisplayWidth = binaryReader.ReadSingle();
        DisplayHeight = binaryReader.ReadSingle();
        DisplayDepth = binaryReader.ReadSingle();
        PrintHeight = binaryReader.ReadSingle();
        LayerHeight = binaryReader.ReadSingle();
        BottomLayerCount = binaryReader.ReadUInt32();

        Uint1 = binaryReader.ReadUInt32();
        LayerDefinitionAddress = binaryReader.ReadUInt32();
        LayerCount = binaryReader.ReadUInt32();

        Uint2 = binaryReader.ReadUInt32();
        PrintTime = binaryReader.ReadUInt32();
        ProjectorType = binaryReader.ReadUInt32();
        Uint3 = binaryReader.ReadUInt32();
        Uint4 = binaryReader.ReadUInt32();

        AntiAliasLevel = binaryReader.ReadUInt32();
        LightPwm = binaryReader.ReadUInt16();
        BottomLightPwm = binaryReader.ReadUInt16();
        EncryptionKey = binaryReader.ReadUInt32();

        Uint5 = binaryReader.ReadUInt32();
        Uint6 = binaryReader.ReadUInt32();
        Float1 = binaryReader.ReadSingle();
        Float2 = binaryReader.ReadSingle();
        Float3 = binaryReader.ReadSingle();

        // The reading position is saved because the CRC pass below rewinds to the start and reads
        // up to the last four bytes.
        var position = _stream.Position;
        // EndOffset −4 leaves out the stored checksum itself. With CanSeek false the stream stays
        // at Length − 4, which is exactly where the next read picks up the stored value.
        var crc = crc32_get(_stream, false, -4);
        // A mismatch stops parsing with FileLoadException before any preview is decoded.
        var storedCrc = BinaryExtensions.ReadUInt32BigEndian(binaryReader);
        if (crc != storedCrc)
        {
            throw new FileLoadException(StringPool.GetString(313563516));
        }
        // Returns to the first preview block so that parsing continues where the Float3 read
        // ended.
        _stream.Seek(position, SeekOrigin.Begin);

        Preview1Width = binaryReader.ReadUInt32();
        Preview1Height = binaryReader.ReadUInt32();
        Preview1Unknown1 = binaryReader.ReadUInt32();
        Preview1DataSize = binaryReader.ReadUInt32();
        Preview1Unknown2 = binaryReader.ReadUInt32();
        Preview1Unknown3 = binaryReader.ReadUInt32();
        Preview1Unknown4 = binaryReader.ReadUInt32();
        Preview1Unknown5 = binaryReader.ReadUInt32();
        Preview1Data = binaryReader.ReadBytes(GetAvailableLength(binaryReader, Preview1DataSize));
        // Width and height are validated before expansion, so the 4-byte-per-pixel buffer size
        // fits in an int.
        CheckPreviewSize(Preview1Width, Preview1Height);
        // The run-length data is expanded to 32-bit pixels and wrapped in a bitmap of the stored
        // size. The result is added to GetBitmaps, so index 0 there is the small preview and index
        // 1 the large one.
        SKBitmap preview1 = SkiaHelpers.CreateBitmapFromBytes(PixelRunCodec.ExpandRgb555RunsUnsigned((int)Preview1Width, (int)Preview1Height, Preview1Data), (int)Preview1Width, (int)Preview1Height, SKColorType.Bgra8888);
        GetBitmaps().Add(preview1);

        Preview2Width = binaryReader.ReadUInt32();
        Preview2Height = binaryReader.ReadUInt32();
        Preview2Unknown1 = binaryReader.ReadUInt32();
        Preview2DataSize = binaryReader.ReadUInt32();
        Preview2Unknown2 = binaryReader.ReadUInt32();
        Preview2Unknown3 = binaryReader.ReadUInt32();
        Preview2Unknown4 = binaryReader.ReadUInt32();
        Preview2Unknown5 = binaryReader.ReadUInt32();
        Preview2Data = binaryReader.ReadBytes(GetAvailableLength(binaryReader, Preview2DataSize));
        CheckPreviewSize(Preview2Width, Preview2Height);
        SKBitmap preview2 = SkiaHelpers.CreateBitmapFromBytes(PixelRunCodec.ExpandRgb555RunsUnsigned((int)Preview2Width, (int)Preview2Height, Preview2Data), (int)Preview2Width, (int)Preview2Height, SKColorType.Bgra8888);
        GetBitmaps().Add(preview2);

        Float4 = binaryReader.ReadSingle();
        Float5 = binaryReader.ReadSingle();
        Float6 = binaryReader.ReadSingle();
        Float7 = binaryReader.ReadSingle();
        Float8 = binaryReader.ReadSingle();
        Float9 = binaryReader.ReadSingle();
        Float10 = binaryReader.ReadSingle();
        Float11 = binaryReader.ReadSingle();
        Float12 = binaryReader.ReadSingle();
        Float13 = binaryReader.ReadSingle();
        Uint7 = binaryReader.ReadUInt32();
        Float14 = binaryReader.ReadSingle();
        Float15 = binaryReader.ReadSingle();
        Uint8 = binaryReader.ReadUInt32();
        Uint9 = binaryReader.ReadUInt32();
        Uint10 = binaryReader.ReadUInt32();
        Uint11 = binaryReader.ReadUInt32();
        Float16 = binaryReader.ReadSingle();
        Float17 = binaryReader.ReadSingle();
        Float18 = binaryReader.ReadSingle();
        Float19 = binaryReader.ReadSingle();
        Float20 = binaryReader.ReadSingle();
        Float21 = binaryReader.ReadSingle();
        Float22 = binaryReader.ReadSingle();
        Uint12 = binaryReader.ReadUInt32();
        Timestamp = binaryReader.ReadUInt32();
        Uint13 = binaryReader.ReadUInt32();
        Uint14 = binaryReader.ReadUInt32();
        Float23 = binaryReader.ReadSingle();
        Float24 = binaryReader.ReadSingle();
        Float25 = binaryReader.ReadSingle();
        Float26 = binaryReader.ReadSingle();
        Float27 = binaryReader.ReadSingle();
        Uint15 = binaryReader.ReadUInt32();
        Uint16 = binaryReader.ReadUInt32();
        Uint17 = binaryReader.ReadUInt32();
        // The reserved layer table is read and discarded. Its length is 40 × LayerCount computed
        // as a long, so a large count cannot overflow before the bounds check.
        binaryReader.ReadBytes(GetAvailableLength(binaryReader, 40L * LayerCount));

        SetSliceGeometry(DisplayWidth, DisplayHeight, ResolutionX, ResolutionY, (int)LayerCount);
    }

    /// <summary>
    /// Turns a declared length into a ReadBytes count. It throws EndOfStreamException when the
    /// length is negative, exceeds the bytes left in the stream, or exceeds int.MaxValue. For
    /// example, with 100 bytes left a size of 120 throws, while a size of 100 returns 100.
    /// </summary>
    private static int GetAvailableLength(BinaryReader reader, long size)
    {
        long remaining = reader.BaseStream.Length - reader.BaseStream.Position;
        if (size < 0 || size > remaining || size > int.MaxValue)
        {
            throw new EndOfStreamException();
        }
        return (int)size;
    }

    /// <summary>
    /// Rejects preview dimensions whose 4-byte-per-pixel buffer would not fit in an int. For
    /// example, 30000 × 30000 × 4 = 3.6 billion bytes, which is over int.MaxValue, so it throws
    /// InvalidDataException. The product is formed in long to avoid wrapping.
    /// </summary>
    private static void CheckPreviewSize(uint width, uint height)
    {
        if (width > int.MaxValue || height > int.MaxValue || (long)width * height * 4L > int.MaxValue)
        {
            throw new InvalidDataException();
        }
    }

    /// <summary>
    /// Creates the layer for this index, writes it through ExposureLayer.WriteTo with this file as
    /// context, and only then appends it to Slices.
    /// </summary>
    protected override void WriteLayer(Stream stream, int layerIndex)
    {
        // Z is the middle of the layer. For example, layer 2 with a 0.05 mm height is at 0.025 +
        // 0.1 = 0.125 mm.
        var layer = new ExposureLayer(layerIndex, 0.5f * LayerHeight + layerIndex * LayerHeight, LayerHeight);
        layer.WriteTo(stream, this);
        Slices.Add(layer);
    }

    /// <summary>
    /// Writes nothing; the file ends with the CRC from WriteFooter.
    /// </summary>
    protected override void WriteTrailer(Stream stream)
    {
    }

    /// <summary>
    /// Reflected CRC-32 over bytes 0 to Length + EndOffset. The table uses polynomial 0xEDB88320,
    /// but the register starts at zero and gets no final inversion, so values differ from the
    /// common zlib CRC-32 of the same bytes. The original position is restored only when CanSeek is
    /// true; otherwise the stream is left where hashing stopped.
    /// </summary>
    private uint crc32_get(Stream stream, bool CanSeek, int EndOffset)
    {
        uint num = 0u;
        var originalPosition = stream.Position;
        long length;
        // Checked arithmetic throws OverflowException instead of wrapping if the length plus
        // offset overflows.
        checked
        {
            length = stream.Length + EndOffset;
        }
        stream.Seek(0L, SeekOrigin.Begin);
        uint[] array = new uint[256];

        // Builds the 256-entry table. Each entry is its byte value shifted right eight times,
        // XORed with the polynomial whenever the dropped low bit was 1.
        for (uint num2 = 0u; num2 < 256u; num2++)
        {
            var num3 = num2;
            for (var j = 0; j < 8; j++)
            {
                if ((num3 & 1) == 0)
                {
                    num3 >>= 1;
                    continue;
                }

                num3 = (num3 >> 1) ^ 0xEDB88320u;
            }

            array[num2] = num3;
        }

        // Hashes in chunks of at most 50 MiB, so memory stays bounded on large files. The last
        // chunk is cut to the bytes remaining before the end limit.
        while (stream.Position < length)
        {
            var num5 = (int)Math.Min(50L * 1024 * 1024, length - stream.Position);

            var array2 = new byte[num5];
            stream.Read(array2, 0, num5);
            for (var k = 0; k < array2.Length; k++)
            {
                // Table step: the low byte of the register is XORed with the input byte to pick an
                // entry, which is XORed with the register shifted right by eight.
                byte b = (byte)(int)num;
                b = (byte)(b ^ array2[k]);
                num = array[b] ^ (num >> 8);
            }
        }

        if (CanSeek)
        {
            stream.Seek(originalPosition, SeekOrigin.Begin);
        }

        return num;
    }

    /// <summary>
    /// Parses ASCII digits after removing every zero byte. This reverses ToBytes' layout, where
    /// each character sits after a zero byte. Parsing uses the current culture, not the invariant
    /// one ToBytes formats with.
    /// </summary>
    private float ToFloat(byte[] bytes)
    {
        return float.Parse(Encoding.ASCII.GetString(bytes.Where(n => n != byte.MinValue).ToArray()));
    }

    /// <summary>
    /// Formats a value rounded to typ decimal places as invariant text, two bytes per character,
    /// with the character code in the second byte and zero in the first. For example, 1.5 becomes
    /// 0,'1',0,'.',0,'5'.
    /// </summary>
    private byte[] ToBytes(float value, int typ)
    {
        List<char> ltypt = Math.Round(value, typ).ToString(CultureInfo.InvariantCulture).ToCharArray().ToList();

        var num2 = 0;

        byte[] bytes = new byte[ltypt.Count * 2];
        for (var i = 0; i < ltypt.Count; i++)
        {
            // Convert.ToByte throws OverflowException for a character above 255. Invariant number
            // formatting produces only ASCII digits, the sign, the point and exponent letters.
            bytes[num2 + 1] = Convert.ToByte(ltypt[i]);
            num2 += 2;
        }

        return bytes;
    }
}
