/*
 * Holds the settings of a layered print-job file and moves them between a fixed binary layout and
 * editable properties. The full constructor fills fields from a Machine and PrintProfile, encodes
 * a 400x300 preview and a 200x125 thumbnail, and computes every section offset. WriteHeader then
 * emits the 216-byte header, both image blocks, the extra string bytes and a zeroed table of 36
 * bytes per layer, in that order. WriteBody parses the same layout back, bounds-checking each
 * offset before seeking, and rebuilds both images. WriteLayer creates per-layer slice items, and
 * LoadSlices builds them from sliced layers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using MiteZa.fsettings;
using SkiaSharp;

internal sealed class PrintJobFile : FileExporter
{
    /// <summary>
    /// Backing fields for the properties below; their declaration order is not the byte order,
    /// which WriteHeader and WriteBody fix.
    /// </summary>
    private uint headerMagic;
    private int version;
    private float layerHeight;
    private float exposureTime;
    private float bottomExposureTime;
    private int bottomLayers;
    private int resolutionX;
    private int resolutionY;
    private int layerCount;
    private int printTimeSeconds;
    private int projectorType;
    private int antiAliasLevelUnused;
    private short pwm;
    private short bottomPwm;
    private float overallHeightMm;
    private float machineSizeX;
    private float machineSizeY;
    private float machineSizeZ;
    private float bottomLightOffDelay;
    private float lightOffDelay;
    private int bottomLayerCount;
    /// <summary>
    /// These lift and retract defaults last only until the full constructor copies profile values
    /// or WriteBody reads them from a stream.
    /// </summary>
    private float bottomLiftDistance = 5f;
    private float bottomLiftSpeed = 300f;
    private float liftDistance = 5f;
    private float liftSpeed = 300f;
    private float retractSpeed = 300f;
    private float volume;
    private float weight;
    private float cost;
    private int antiAliasLevel;

    /// <summary>
    /// Section offsets and lengths stored in the header; the full constructor derives them, and
    /// WriteBody reads them back and range-checks them.
    /// </summary>
    public int ConfigOffset;
    public int DataEndOffset;
    public int SecondPreviewHeaderOffset;
    public uint EncryptionSeed;
    public int LayerTableOffset;
    public int LayerDataLength;
    public int ExtraFlags;
    public int FormatFlags;
    /// <summary>
    /// The array sizes are part of the layout: their 8+4+4+24+24 bytes count toward the 216-byte
    /// header, so resizing one shifts every later offset.
    /// </summary>
    public byte[] HeaderPadding = new byte[8];
    public byte[] LayerPadding = new byte[4];
    public byte[] TrailingPadding = new byte[4];
    public byte[] Reserved = new byte[24];
    public int PreambleSize = 28;
    public byte[] ReservedTailExtra = new byte[24];

    /// <summary>
    /// Preview and thumbnail blocks, each a 32-byte header (width, height, data offset, data
    /// length, 16 zero bytes) followed by encoded pixel data.
    /// </summary>
    private int previewWidth;
    private int previewHeight;
    private int previewDataOffset;
    private int previewDataLength;
    private byte[] previewData;
    private int thumbnailWidth;
    private int thumbnailHeight;
    private int thumbnailDataOffset;
    private int thumbnailDataLength;
    private byte[] thumbnailData;
    /// <summary>
    /// Written right after the thumbnail data; its start is stored as LayerTableOffset and its byte
    /// length as LayerDataLength.
    /// </summary>
    private byte[] extraData;

    /// <summary>
    /// Leaves every field at its default until WriteBody parses a stream into it.
    /// </summary>
    public PrintJobFile(string path) : base(path)
    {
    }

    /// <summary>
    /// Prepares a new file from a machine, a profile and a source image; layers is the layer count,
    /// and modelVolume is divided by 1000 into Volume.
    /// </summary>
    public PrintJobFile(string path, Machine machine, PrintProfile profile, SKBitmap image, int layers, float modelVolume) : base(machine, profile, path)
    {
        SetFilePath(path, StringPool.GetString(313563623));
        SetIsPrepared(false);

        // Both images are resized to fixed sizes and run-encoded. The stored widths and heights
        // must match these sizes, because WriteBody decodes with them.
        SKBitmap preview = SkiaHelpers.ResizeBitmap(image, 400, 300);
        previewData = PixelRunCodec.EncodeRgb555Runs(SkiaHelpers.GetPixelBytes(preview, false), false, true);
        previewWidth = 400;
        previewHeight = 300;
        previewDataLength = previewData.Length;

        SKBitmap thumbnail = SkiaHelpers.ResizeBitmap(image, 200, 125);
        thumbnailData = PixelRunCodec.EncodeRgb555Runs(SkiaHelpers.GetPixelBytes(thumbnail, false), false, true);
        thumbnailWidth = 200;
        thumbnailHeight = 125;
        thumbnailDataLength = thumbnailData.Length;

        extraData = TextUtils.PadToBytes(StringPool.GetString(313563610), 0, 0);

        // Worked layout: the header ends at 216, so preview data starts at 248. A 5000-byte
        // preview puts the thumbnail header at 5248 and its data at 5280. A 3000-byte thumbnail
        // then gives LayerTableOffset 8280, and DataEndOffset adds extraData's length.
        ConfigOffset = 216;
        previewDataOffset = ConfigOffset + 32;
        SecondPreviewHeaderOffset = ConfigOffset + 32 + previewDataLength;
        thumbnailDataOffset = SecondPreviewHeaderOffset + 32;
        LayerTableOffset = thumbnailDataOffset + thumbnailDataLength;
        LayerDataLength = extraData.Length;
        DataEndOffset = LayerTableOffset + LayerDataLength;

        // Fixed identification values and flags, copied into the header as they are.
        HeaderMagic = 2681897902u;
        Version = 2;
        // Profile thickness and times are divided by 1000: a thickness of 50 gives LayerHeight
        // 0.05, and 2000 layers then give OverallHeightMm 100.
        LayerHeight = (float)profile.LayerThickness / 1000f;
        ExposureTime = profile.ExposureTime / 1000f;
        BottomExposureTime = profile.ExposureTimeBottom / 1000f;
        BottomLayers = profile.ExposureNrOfBottomLayers;
        ResolutionX = machine.PixelsX;
        ResolutionY = machine.PixelsY;
        LayerCount = layers;
        // Computed by the profile from the machine and layer count, and stored in whole seconds as
        // an int.
        PrintTimeSeconds = profile.CalculatePrintSeconds(machine, layers);
        ProjectorType = 1;
        AntiAliasLevelUnused = 1;
        Pwm = 255;
        BottomPwm = 255;
        OverallHeightMm = layers * LayerHeight;
        MachineSizeX = machine.SizeX;
        MachineSizeY = machine.SizeY;
        MachineSizeZ = machine.SizeZ;
        // A zero seed means WriteLayer never transforms slice data for files built here.
        EncryptionSeed = 0u;
        BottomLightOffDelay = profile.ExposureOffTimeBetweenLayersBottom / 1000f;
        LightOffDelay = profile.ExposureOffTimeBetweenLayers / 1000f;
        // BottomLayers and BottomLayerCount both take ExposureNrOfBottomLayers; LoadSlices uses
        // only BottomLayers to pick the off-delay.
        BottomLayerCount = profile.ExposureNrOfBottomLayers;
        BottomLiftDistance = profile.ZLiftDistanceBottom;
        BottomLiftSpeed = profile.ZLiftSpeedBottom;
        LiftDistance = profile.ZLiftDistance;
        LiftSpeed = profile.ZLiftSpeed;
        RetractSpeed = profile.ZLiftSpeedRetract;
        // Weight and Cost scale the converted Volume: modelVolume 20000 gives Volume 20, so a
        // density of 1.1 gives Weight 22 and a profile Cost of 50000 gives Cost 1000.
        Volume = modelVolume / 1000f;
        Weight = profile.Density * Volume;
        Cost = profile.Cost / 1000f * Volume;
        PreambleSize = 28;
        ExtraFlags = 0;
        AntiAliasLevel = PrintProfile.GetSampleCount(profile.AntiAliasing);
        FormatFlags = 17171200;
    }

    /// <summary>
    /// ReadOnly(true) lets a property grid show the value without editing it; properties in the
    /// Exposure and Movement categories omit it and stay editable.
    /// </summary>
    [ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("header1", null, null)]
    public uint HeaderMagic
    {
        get { return headerMagic; }
        set { headerMagic = value; }
    }

    [ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("versoin", null, null)]
    public int Version
    {
        get { return version; }
        set { version = value; }
    }

    [ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("layerHeight", null, null)]
    public float LayerHeight
    {
        get { return layerHeight; }
        set { layerHeight = value; }
    }

    [LocalizedCategory("Exposure")]
    [LocalizedDescription("exposureTimeSeconds", null, null)]
    public float ExposureTime
    {
        get { return exposureTime; }
        set { exposureTime = value; }
    }

    [LocalizedCategory("Exposure")]
    [LocalizedDescription("exposuretimebottom", null, null)]
    public float BottomExposureTime
    {
        get { return bottomExposureTime; }
        set { bottomExposureTime = value; }
    }

    [LocalizedCategory("Exposure")]
    [LocalizedDescription("bottomLayers", null, null)]
    public int BottomLayers
    {
        get { return bottomLayers; }
        set { bottomLayers = value; }
    }

    [ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("resolutionX", null, null)]
    public int ResolutionX
    {
        get { return resolutionX; }
        set { resolutionX = value; }
    }

    [ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("resolutionY", null, null)]
    public int ResolutionY
    {
        get { return resolutionY; }
        set { resolutionY = value; }
    }

    [ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("numberOfLayers", null, null)]
    public int LayerCount
    {
        get { return layerCount; }
        set { layerCount = value; }
    }

    [ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("printTimeSeconds", null, null)]
    public int PrintTimeSeconds
    {
        get { return printTimeSeconds; }
        set { printTimeSeconds = value; }
    }

    [ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("projectorType", null, null)]
    public int ProjectorType
    {
        get { return projectorType; }
        set { projectorType = value; }
    }

    [ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("aaLevel_unused", null, null)]
    public int AntiAliasLevelUnused
    {
        get { return antiAliasLevelUnused; }
        set { antiAliasLevelUnused = value; }
    }

    [ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("pwm", null, null)]
    public short Pwm
    {
        get { return pwm; }
        set { pwm = value; }
    }

    [ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("bottomPwm", null, null)]
    public short BottomPwm
    {
        get { return bottomPwm; }
        set { bottomPwm = value; }
    }

    [ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("overall_height_mm", null, null)]
    public float OverallHeightMm
    {
        get { return overallHeightMm; }
        set { overallHeightMm = value; }
    }

    [ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("machineSizeX", null, null)]
    public float MachineSizeX
    {
        get { return machineSizeX; }
        set { machineSizeX = value; }
    }

    [ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("machineSizeY", null, null)]
    public float MachineSizeY
    {
        get { return machineSizeY; }
        set { machineSizeY = value; }
    }

    [ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("machineSizeZ", null, null)]
    public float MachineSizeZ
    {
        get { return machineSizeZ; }
        set { machineSizeZ = value; }
    }

    [LocalizedCategory("Exposure")]
    [LocalizedDescription("bottomLightOffDelay", null, null)]
    public float BottomLightOffDelay
    {
        get { return bottomLightOffDelay; }
        set { bottomLightOffDelay = value; }
    }

    [LocalizedCategory("Exposure")]
    [LocalizedDescription("lightOffDelay", null, null)]
    public float LightOffDelay
    {
        get { return lightOffDelay; }
        set { lightOffDelay = value; }
    }

    [LocalizedCategory("Exposure")]
    [LocalizedDescription("bottomLayerCount", null, null)]
    public int BottomLayerCount
    {
        get { return bottomLayerCount; }
        set { bottomLayerCount = value; }
    }

    [LocalizedCategory("Movement")]
    [LocalizedDescription("bottomLiftDistance", null, null)]
    public float BottomLiftDistance
    {
        get { return bottomLiftDistance; }
        set { bottomLiftDistance = value; }
    }

    [LocalizedCategory("Movement")]
    [LocalizedDescription("bottomLiftSpeed", null, null)]
    public float BottomLiftSpeed
    {
        get { return bottomLiftSpeed; }
        set { bottomLiftSpeed = value; }
    }

    [LocalizedCategory("Movement")]
    [LocalizedDescription("liftdistance", null, null)]
    public float LiftDistance
    {
        get { return liftDistance; }
        set { liftDistance = value; }
    }

    [LocalizedCategory("Movement")]
    [LocalizedDescription("liftspeed", null, null)]
    public float LiftSpeed
    {
        get { return liftSpeed; }
        set { liftSpeed = value; }
    }

    [LocalizedCategory("Movement")]
    [LocalizedDescription("retractspeed", null, null)]
    public float RetractSpeed
    {
        get { return retractSpeed; }
        set { retractSpeed = value; }
    }

    [ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("volume", null, null)]
    public float Volume
    {
        get { return volume; }
        set { volume = value; }
    }

    [ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("weight", null, null)]
    public float Weight
    {
        get { return weight; }
        set { weight = value; }
    }

    [ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("dollarcost", null, null)]
    public float Cost
    {
        get { return cost; }
        set { cost = value; }
    }

    [ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("antialias_level", null, null)]
    public int AntiAliasLevel
    {
        get { return antiAliasLevel; }
        set { antiAliasLevel = value; }
    }

    /// <summary>
    /// Appends one slice item per layer, indexed by the current Slices.Count, so numbering
    /// continues after any slices already present.
    /// </summary>
    public override void LoadSlices(List<Layer> layers)
    {
        foreach (Layer layer in layers)
        {
            // With BottomLayers 3 and an empty list, items 0–2 take BottomLightOffDelay and item 3
            // onward takes LightOffDelay.
            float offDelay = Slices.Count < BottomLayers ? BottomLightOffDelay : LightOffDelay;
            // Z, thickness and exposure come from the layer as given; only the off-delay is chosen
            // here.
            BinaryBlockItem item = new BinaryBlockItem(Slices.Count, layer.ZMm, layer.TMm, layer.ExposureTimeSeconds, offDelay);
            item.AssignParts(layer.GetParts());
            Slices.Add(item);
        }
    }

    /// <summary>
    /// Emits the file from its start in exactly the order WriteBody reads it. BinaryWriter writes
    /// little-endian, and the writer is not disposed, so the caller's stream stays open.
    /// </summary>
    protected override void WriteHeader(Stream stream)
    {
        BinaryWriter writer = new BinaryWriter(stream);
        writer.Write(HeaderMagic);
        writer.Write(Version);
        writer.Write(LayerHeight);
        writer.Write(ExposureTime);
        writer.Write(BottomExposureTime);
        writer.Write(BottomLayers);
        writer.Write(ResolutionX);
        writer.Write(ResolutionY);
        writer.Write(ConfigOffset);
        writer.Write(DataEndOffset);
        writer.Write(LayerCount);
        writer.Write(SecondPreviewHeaderOffset);
        writer.Write(PrintTimeSeconds);
        writer.Write(ProjectorType);
        writer.Write(AntiAliasLevelUnused);
        // The two PWM values are 16-bit, the only shorts in the header; changing their type shifts
        // every later field.
        writer.Write(Pwm);
        writer.Write(BottomPwm);
        writer.Write(HeaderPadding);
        writer.Write(OverallHeightMm);
        writer.Write(MachineSizeX);
        writer.Write(MachineSizeY);
        writer.Write(MachineSizeZ);
        writer.Write(EncryptionSeed);
        writer.Write(BottomLightOffDelay);
        writer.Write(LightOffDelay);
        writer.Write(BottomLayerCount);
        writer.Write(LayerPadding);
        writer.Write(BottomLiftDistance);
        writer.Write(BottomLiftSpeed);
        writer.Write(LiftDistance);
        writer.Write(LiftSpeed);
        writer.Write(RetractSpeed);
        writer.Write(Volume);
        writer.Write(Weight);
        writer.Write(Cost);
        writer.Write(TrailingPadding);
        // These two locate the extraData block, not the 36-byte-per-layer table, which begins at
        // DataEndOffset.
        writer.Write(LayerTableOffset);
        writer.Write(LayerDataLength);
        writer.Write(Reserved);
        writer.Write(PreambleSize);
        writer.Write(ExtraFlags);
        writer.Write(AntiAliasLevel);
        writer.Write(FormatFlags);
        // After these 24 bytes the writer is 216 bytes in, which matches ConfigOffset only while
        // the padding arrays keep their default sizes.
        writer.Write(ReservedTailExtra);

        writer.Write(previewWidth);
        writer.Write(previewHeight);
        writer.Write(previewDataOffset);
        writer.Write(previewDataLength);
        // One 16-byte zero block pads both image headers to 32 bytes.
        byte[] padding = new byte[16];
        writer.Write(padding);
        writer.Write(previewData);

        writer.Write(thumbnailWidth);
        writer.Write(thumbnailHeight);
        writer.Write(thumbnailDataOffset);
        writer.Write(thumbnailDataLength);
        writer.Write(padding);
        writer.Write(thumbnailData);

        // extraData lands at LayerTableOffset only if both image lengths equal those used when the
        // offsets were computed.
        writer.Write(extraData);

        // Reserves 36 zero bytes per layer starting at DataEndOffset; 2000 layers take 72000
        // bytes.
        byte[] layerTable = new byte[36 * LayerCount];
        stream.Write(layerTable, 0, layerTable.Length);
    }

    /// <summary>
    /// Parses the layout that WriteHeader emits. It reads the 216-byte header sequentially, then
    /// seeks to each stored offset after checking it against the stream length, and rebuilds both
    /// images.
    /// </summary>
    protected override void WriteBody(Stream stream)
    {
        // The reader is not disposed, since disposing it would by default close the shared stream.
        BinaryReader reader = new BinaryReader(stream);
        HeaderMagic = reader.ReadUInt32();
        Version = reader.ReadInt32();
        LayerHeight = reader.ReadSingle();
        ExposureTime = reader.ReadSingle();
        BottomExposureTime = reader.ReadSingle();
        BottomLayers = reader.ReadInt32();
        ResolutionX = reader.ReadInt32();
        ResolutionY = reader.ReadInt32();
        ConfigOffset = reader.ReadInt32();
        DataEndOffset = reader.ReadInt32();
        LayerCount = reader.ReadInt32();
        SecondPreviewHeaderOffset = reader.ReadInt32();
        PrintTimeSeconds = reader.ReadInt32();
        ProjectorType = reader.ReadInt32();
        AntiAliasLevelUnused = reader.ReadInt32();
        Pwm = reader.ReadInt16();
        BottomPwm = reader.ReadInt16();
        HeaderPadding = reader.ReadBytes(8);
        OverallHeightMm = reader.ReadSingle();
        MachineSizeX = reader.ReadSingle();
        MachineSizeY = reader.ReadSingle();
        MachineSizeZ = reader.ReadSingle();
        EncryptionSeed = reader.ReadUInt32();
        BottomLightOffDelay = reader.ReadSingle();
        LightOffDelay = reader.ReadSingle();
        BottomLayerCount = reader.ReadInt32();
        LayerPadding = reader.ReadBytes(4);
        BottomLiftDistance = reader.ReadSingle();
        BottomLiftSpeed = reader.ReadSingle();
        LiftDistance = reader.ReadSingle();
        LiftSpeed = reader.ReadSingle();
        RetractSpeed = reader.ReadSingle();
        Volume = reader.ReadSingle();
        Weight = reader.ReadSingle();
        Cost = reader.ReadSingle();
        TrailingPadding = reader.ReadBytes(4);
        LayerTableOffset = reader.ReadInt32();
        LayerDataLength = reader.ReadInt32();
        Reserved = reader.ReadBytes(24);
        PreambleSize = reader.ReadInt32();
        ExtraFlags = reader.ReadInt32();
        AntiAliasLevel = reader.ReadInt32();
        FormatFlags = reader.ReadInt32();
        ReservedTailExtra = reader.ReadBytes(24);

        // Each block header is checked for 32 readable bytes before the seek, so a truncated file
        // raises InvalidDataException instead of yielding partial values.
        CheckRange(reader.BaseStream, ConfigOffset, 32);
        reader.BaseStream.Seek(ConfigOffset, SeekOrigin.Begin);
        previewWidth = reader.ReadInt32();
        previewHeight = reader.ReadInt32();
        previewDataOffset = reader.ReadInt32();
        previewDataLength = reader.ReadInt32();
        reader.ReadBytes(16);
        // Dimensions are validated before the data is read, because both later size the decoded
        // bitmap.
        CheckDimensions(previewWidth, previewHeight);
        CheckRange(reader.BaseStream, previewDataOffset, previewDataLength);
        reader.BaseStream.Seek(previewDataOffset, SeekOrigin.Begin);
        previewData = reader.ReadBytes(previewDataLength);

        CheckRange(reader.BaseStream, SecondPreviewHeaderOffset, 32);
        reader.BaseStream.Seek(SecondPreviewHeaderOffset, SeekOrigin.Begin);
        thumbnailWidth = reader.ReadInt32();
        thumbnailHeight = reader.ReadInt32();
        thumbnailDataOffset = reader.ReadInt32();
        thumbnailDataLength = reader.ReadInt32();
        reader.ReadBytes(16);
        CheckDimensions(thumbnailWidth, thumbnailHeight);
        CheckRange(reader.BaseStream, thumbnailDataOffset, thumbnailDataLength);
        reader.BaseStream.Seek(thumbnailDataOffset, SeekOrigin.Begin);
        thumbnailData = reader.ReadBytes(thumbnailDataLength);

        CheckRange(reader.BaseStream, LayerTableOffset, LayerDataLength);
        reader.BaseStream.Seek(LayerTableOffset, SeekOrigin.Begin);
        extraData = reader.ReadBytes(LayerDataLength);

        // A negative count is rejected before 36L * LayerCount forms a length; the long multiply
        // keeps large counts from overflowing int.
        if (LayerCount < 0)
        {
            throw new InvalidDataException();
        }
        CheckRange(reader.BaseStream, DataEndOffset, 36L * LayerCount);

        // Images are expanded from their run encoding and added preview first, thumbnail second,
        // which is the order GetBitmaps then holds.
        SKBitmap preview = SkiaHelpers.CreateBitmapFromBytes(PixelRunCodec.ExpandRgb555RunsSwapped(previewWidth, previewHeight, previewData), previewWidth, previewHeight, SKColorType.Bgra8888);
        GetBitmaps().Add(preview);
        SKBitmap thumbnail = SkiaHelpers.CreateBitmapFromBytes(PixelRunCodec.ExpandRgb555RunsSwapped(thumbnailWidth, thumbnailHeight, thumbnailData), thumbnailWidth, thumbnailHeight, SKColorType.Bgra8888);
        GetBitmaps().Add(thumbnail);

        // Leaves the stream at DataEndOffset, the start of the 36-byte-per-layer table checked
        // above.
        stream.Position = DataEndOffset;
        SetSliceGeometry(MachineSizeX, MachineSizeY, ResolutionX, ResolutionY, LayerCount);
    }

    /// <summary>
    /// Requires offset through offset+length to lie inside the stream; comparing offset with Length
    /// - length avoids overflowing the sum. Offset 90 with length 20 in a 100-byte stream fails,
    /// since 90 &gt; 80.
    /// </summary>
    private static void CheckRange(Stream stream, long offset, long length)
    {
        if (offset < 0 || length < 0 || offset > stream.Length - length)
        {
            throw new InvalidDataException();
        }
    }

    /// <summary>
    /// Rejects non-positive sizes and any 4-byte-per-pixel buffer above the bound. The product is
    /// taken in long, so 400x300 gives 480000 and huge values cannot wrap.
    /// </summary>
    private static void CheckDimensions(int width, int height)
    {
        if (width <= 0 || height <= 0 || (long)width * height * 4L > 0x7FFFFFC7)
        {
            throw new InvalidDataException();
        }
    }

    /// <summary>
    /// Builds slice item index with Z at the middle of its layer: LayerHeight 0.05 and index 2 give
    /// 0.025 + 0.1 = 0.125. Exposure and off-delay are passed as 0.
    /// </summary>
    protected override void WriteLayer(Stream stream, int index)
    {
        BinaryBlockItem item = new BinaryBlockItem(index, 0.5f * LayerHeight + index * LayerHeight, LayerHeight, 0f, 0f);
        item.WriteTo(stream, this);
        Slices.Add(item);
        // With a nonzero seed, the item's slice data is replaced by XorStream.Transform keyed on
        // the seed and layer index; this runs after WriteTo and Slices.Add.
        if (EncryptionSeed > 0u)
        {
            item.SetSliceData(XorStream.Transform(EncryptionSeed, (uint)index, item.GetSliceData()));
        }
    }
}
