/*
 * Reads and writes the header of a layered slice file whose layout grows with the version number
 * (515 to 518), holding every header value in this object's fields. The six-argument constructor
 * turns a machine and print profile into those values and works out each section's address from
 * the byte sizes that WriteHeader then emits in the same order. The constructor must therefore run
 * before WriteHeader, and any change to what WriteHeader writes must be matched in the
 * constructor's sums. WriteBody parses an existing file back into the same fields: it reads the
 * mark and header in sequence, then seeks to the addresses stored in the mark. LoadSlices and
 * WriteLayer build LayerRecord entries in the base class's Slices list using ZThickness, ZUpHeight
 * and ZDownSpeed from this header.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using SkiaSharp;


/// <summary>
/// One instance either describes a file to be written (built by the six-argument constructor) or is
/// filled from an existing file by WriteBody; both paths share the same fields.
/// </summary>
internal sealed class SliceFile : FileExporter
{
    /// <summary>
    /// Address of the header section. The constructor sets it to the file mark's length, e.g. 48 in
    /// version 515 or 64 in 518, so the header follows the mark directly.
    /// </summary>
    public uint headerFlagA;
    /// <summary>
    /// Written after headerFlagA and copied through by WriteBody; the six-argument constructor
    /// leaves it at zero.
    /// </summary>
    public uint headerFlagB;
    /// <summary>
    /// Address of the preview section: the header address plus its 12-byte mark, 4-byte length and
    /// headerFieldD bytes, e.g. 48 + 16 + 80 = 144 in version 515.
    /// </summary>
    public uint headerFieldA;
    /// <summary>
    /// Address just past the preview pixels, where the Unknown4 to Unknown7 block begins; the
    /// constructor leaves it at zero below version 516.
    /// </summary>
    public uint headerFieldB;
    /// <summary>
    /// Address of the layer table (mark, length, count, 32-byte entries); WriteBody seeks here last
    /// to read the layer count.
    /// </summary>
    public uint settingsOffset;
    /// <summary>
    /// Address of the extra lift section. It is assigned only for version 516 and up and stays zero
    /// otherwise; WriteBody seeks to it for those versions.
    /// </summary>
    public uint extendedOffset;
    /// <summary>
    /// Address of the machine section, which the constructor places 72 bytes after extendedOffset.
    /// </summary>
    private uint extendedFieldOne;
    /// <summary>
    /// Address where the layer images begin, i.e. the end of the last header section present in
    /// this version.
    /// </summary>
    public uint headerFieldC;
    private uint extendedFieldTwo;
    private uint extendedFieldThree;
    private uint extendedFieldFour;
    /// <summary>
    /// Byte count of the header section's values after its mark and length: 80, plus 4, 8 and 4 for
    /// versions 516, 517 and 518, so 96 in 518.
    /// </summary>
    public uint headerFieldD;
    /// <summary>
    /// Microns per pixel along X, derived from the display width and the pixel count.
    /// </summary>
    private float xyPixel;
    private float zThickness;
    private float exposureTime;
    private float offTime;
    private float bottomExposure;
    /// <summary>
    /// Held as a float because the header stores the bottom layer count as a 4-byte float.
    /// </summary>
    private float bottomLayers;
    private float zUpHeight;
    private float zUpSpeed;
    private float zDownSpeed;
    private float volume;
    private int antiAliasingLevel;
    private int resX;
    private int resY;
    private float weight;
    private float price;
    private int resinType;
    private bool useIndividualLayerParameters;
    private uint printTimeSeconds;
    /// <summary>
    /// The constructor fills the first of these fields from the profile's transition layer count.
    /// </summary>
    [ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("TransitionLayerCount")]
    public uint reservedFieldA;
    public uint reservedFieldB;
    /// <summary>
    /// Written and read only from version 516, which is one reason headerFieldD grows by 4 there.
    /// </summary>
    [ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    public uint reservedFieldC;
    /// <summary>
    /// Unknown1, Unknown2 and Unknown3 exist only from version 517: two 16-bit values and one
    /// 32-bit value, the 8 bytes that headerFieldD adds for 517.
    /// </summary>
    private ushort unknown1;
    private ushort unknown2;
    private uint unknown3;
    /// <summary>
    /// Present only in version 518 and stored as a 32-bit 0 or 1.
    /// </summary>
    private bool intelligentMode;
    /// <summary>
    /// Length of the preview section after its mark and length field: three 4-byte ints (width,
    /// height, depth) plus the pixel bytes.
    /// </summary>
    public uint settingsFieldA;
    /// <summary>
    /// previewDepth, not previewHeight, gives the row count used to resize, decode and size the
    /// preview; previewHeight is only written between them.
    /// </summary>
    public int previewWidth;
    public int previewHeight;
    public int previewDepth;
    public byte[] previewData;
    private uint unknown4;
    private uint unknown7;
    /// <summary>
    /// Length of the layer table after its mark and length field: a 4-byte count plus 32 bytes per
    /// layer, e.g. 4 + 32 × 100 = 3204 for 100 layers.
    /// </summary>
    public uint layerTableField;
    private uint layersCount;
    /// <summary>
    /// Exactly 96 bytes on write; the machine section's fixed length of 156 assumes it.
    /// </summary>
    private byte[] machineName;
    private float displayWidth;
    private float displayHeight;
    private float machineZ;
    /// <summary>
    /// Both pixel sizes in microns are written only in version 518, as the start of the 68 extra
    /// machine bytes.
    /// </summary>
    [LocalizedDescription("Pixel width micron")]
    public float pixelWidthMicron;
    [LocalizedDescription("Pixel height micron")]
    public float pixelHeightMicron;
    /// <summary>
    /// The 518-only machine values extFieldA to extFieldP are copied through by WriteBody; the
    /// constructor does not set them.
    /// </summary>
    public uint extFieldA;
    public uint extFieldB;
    public uint extFieldC;
    public uint extFieldD;
    public uint extFieldE;
    public uint extFieldF;
    public uint extFieldG;
    public uint extFieldH;
    public uint extFieldJ;
    public ushort extShortA;
    public ushort extShortB;
    public uint extFieldM;
    public uint extFieldN;
    public uint extFieldO;
    public uint extFieldP;
    /// <summary>
    /// Model bounds and support values belong to the 517+ model section; only WriteBody assigns
    /// them.
    /// </summary>
    private float modelMinX;
    private float modelMinY;
    private float modelMinZ;
    private float modelMaxX;
    private float modelMaxY;
    private float modelMaxZ;
    private uint supportsEnabled;
    private float supportsDensity;
    /// <summary>
    /// Length of the second layer table after its mark and length field: count and flag (8 bytes)
    /// plus 44 bytes per layer, e.g. 8 + 44 × 100 = 4408.
    /// </summary>
    private uint lastOffsetA;
    private uint lastOffsetB;
    public uint lastFieldB;
    /// <summary>
    /// Written between the second preview's width and height; the constructor copies previewHeight
    /// into it.
    /// </summary>
    public   int lastFieldC;
    public byte[] lastImageData;

    /// <summary>
    /// Every 12-byte mark is counted as 12 bytes in the constructor's address sums, and byte arrays
    /// are written raw with no length prefix, so these padded lengths must not change.
    /// </summary>
    public byte[] Magic = TextUtils.PadToBytes(StringPool.GetString(313563574), 12, 0);
    /// <summary>
    /// Replaced by the six-argument constructor or by WriteBody; every versioned block compares
    /// against it.
    /// </summary>
    private uint version = 1U;
    /// <summary>
    /// The constructor sets this to 4, 6, 7 or 9 for versions 515, 516, 517 and 518.
    /// </summary>
    public uint reserved4 = 4U;
    public byte[] headerBlobA = TextUtils.PadToBytes(StringPool.GetString(313563561), 12, 0);
    public byte[] settingsBlobA = TextUtils.PadToBytes(StringPool.GetString(313563546), 12, 0);
    /// <summary>
    /// WriteBody uses this value as the byte count of Unknown6, so it has to equal Unknown6.Length
    /// (16) for a written file to read back.
    /// </summary>
    private uint unknown5 = 16U;
    /// <summary>
    /// Written byte by byte after Unknown5; its Length goes into the settingsOffset sum.
    /// </summary>
    private byte[] unknown6 = new byte[16]{ 15, 31, 47, 63, 79, 95, 111, 127, 143, 159, 175, 191, 207, 223, 239, 255 };
    public byte[] layerTableBlob = TextUtils.PadToBytes(StringPool.GetString(313563532), 12, 0);
    public byte[] machineBlob = TextUtils.PadToBytes(StringPool.GetString(313563775), 12, 0);
    private uint unknown8 = 24U;
    private uint unknown9 = 2U;
    /// <summary>
    /// These are defaults only. For version 516 and up, the only versions that write lift values,
    /// the constructor replaces all twelve of them.
    /// </summary>
    private float bottomLiftHeight1 = 1.5f;
    private float bottomLiftSpeed1 = 2f;
    private float bottomRetractSpeed1 = 3f;
    private float bottomLiftHeight2 = 4.5f;
    private float bottomLiftSpeed2 = 4f;
    private float bottomRetractSpeed2 = 6f;
    private uint unknown2Value = 2U;
    private float liftHeight1 = 1.5f;
    private float liftSpeed1 = 2f;
    private float retractSpeed1 = 3f;
    private float liftHeight2 = 4.5f;
    private float liftSpeed2 = 2f;
    private float retractSpeed2 = 3f;
    public byte[] machineBlobB = TextUtils.PadToBytes(StringPool.GetString(313563763), 12, 0);
    /// <summary>
    /// Counts the machine section's own 12-byte mark and 4-byte length: 12 + 4 + 96 + 16 + 4 × 7 =
    /// 156. The constructor raises it to 224 for version 518.
    /// </summary>
    private uint machineLength = 156U;
    private byte[] layerImageFormat = TextUtils.PadToBytes(StringPool.GetString(313729659), 16, 0);
    private uint maxAntialiasingLevel = 16U;
    private uint propertyFieldCount = 1U;
    private uint maxFileVersion = 518U;
    private uint machineBackground = 6506241U;
    [LocalizedDescription("Display count")]
    public uint displayCount = 1U;
    public byte[] previewBlobA = new byte[32];
    /// <summary>
    /// Length of the software section: 32 + 4 + 32 + 64 + 32 = 164 bytes for previewBlobA, this
    /// field and previewBlobB, C and D. The constructor adds it when placing the model section.
    /// </summary>
    public uint previewFieldA = 164U;
    public byte[] previewBlobB = new byte[32];
    public byte[] previewBlobC = new byte[64];
    public byte[] previewBlobD = new byte[32];

    public byte[] previewBlobE = TextUtils.PadToBytes(StringPool.GetString(313563749), 12, 0);
    /// <summary>
    /// A length, not an address: the model section's six floats, one uint and one float make 32
    /// bytes.
    /// </summary>
    private uint layerDataOffset = 32U;
    public byte[] lastBlobA = TextUtils.PadToBytes(StringPool.GetString(313563737), 12, 0);
    /// <summary>
    /// Written as the flag after the count in the 518 second layer table.
    /// </summary>
    private uint lastFieldA = 1U;
    public byte[] lastBlobB = TextUtils.PadToBytes(StringPool.GetString(313563723), 12, 0);

    /// <summary>
    /// Size of the 518 second preview before WriteBody replaces it with the stored size.
    /// </summary>
    public int lastWidth = 320;
    public int lastHeight = 190;

    /// <summary>
    /// Sets up only the base with the path; every header field keeps its default until WriteBody
    /// fills it.
    /// </summary>
    public SliceFile(string a)
        : base(a)
    {
    }

    /// <summary>
    /// Fills the header from the machine and profile for writing (Anycubic Photon Workshop,
    /// "ANYCUBIC" versions 515 to 518). The format's version follows the printer family; every
    /// section address is computed here from the section sizes WriteHeader writes for that version:
    /// file mark, header, preview and colour table, layer table, then from 516 the extra and
    /// machine sections, from 517 the software and model sections, from 518 the second layer table
    /// and the second preview; the layer images follow. Times are in seconds and speeds in mm/s,
    /// the units of the format (the profile has milliseconds and mm/min).
    /// </summary>
    public SliceFile(string fileName, MiteZa.fsettings.Machine machine, MiteZa.fsettings.PrintProfile profile, SKBitmap preview, int layerCount, float volumeMm3)
        : base(machine, profile, fileName)
    {
        SetIsPrepared(false);
        SetFilePath(fileName, machine.SliceFormatId.GetAttribute<UiOptionAttribute>().Description);
        // Each slice format maps to one version, and any format not listed gets 515, the smallest
        // header.
        switch (machine.SliceFormatId)
        {
            case MiteZa.fsettings.SliceFormat.PM5:
            case MiteZa.fsettings.SliceFormat.PM5S:
            case MiteZa.fsettings.SliceFormat.M5SP:
                Version = 518U;
                break;
            case MiteZa.fsettings.SliceFormat.PMX2:
            case MiteZa.fsettings.SliceFormat.PM3N:
            case MiteZa.fsettings.SliceFormat.PX6S:
                Version = 517U;
                break;
            case MiteZa.fsettings.SliceFormat.PWMB:
            case MiteZa.fsettings.SliceFormat.PM3:
            case MiteZa.fsettings.SliceFormat.PM3M:
            case MiteZa.fsettings.SliceFormat.PWU:
            case MiteZa.fsettings.SliceFormat.DL2P:
            case MiteZa.fsettings.SliceFormat.PM3R:
                Version = 516U;
                break;
            default:
                Version = 515U;
                break;
        }
        // Converts display millimetres per pixel into microns.
        XyPixel = machine.SizeX / machine.PixelsX * 1000f;
        ZThickness = profile.GetLayerThicknessMm();
        // The profile holds milliseconds, so 2500 ms becomes 2.5 s.
        ExposureTime = profile.ExposureTime / 1000f;
        OffTime = profile.ExposureOffTimeBetweenLayers / 1000f;
        BottomExposure = profile.ExposureTimeBottom / 1000f;
        BottomLayers = profile.ExposureNrOfBottomLayers;
        ZUpHeight = profile.ZLiftDistance;
        // The profile holds mm/min, so 180 mm/min becomes 3 mm/s.
        ZUpSpeed = profile.ZLiftSpeed / 60f;
        ZDownSpeed = profile.ZLiftSpeedRetract / 60f;
        // Millilitres, then grams and price from the profile's density and cost per litre.
        Volume = volumeMm3 / 1000f;
        // E.g. 12500 mm³ gives 12.5 ml; a density of 1.1 gives 13.75 g, and a cost of 40 per litre
        // gives 0.04 × 12.5 = 0.5.
        Weight = profile.Density * Volume;
        Price = profile.Cost / 1000f * Volume;
        AntiAliasingLevel = MiteZa.fsettings.PrintProfile.GetSampleCount(profile.AntiAliasing);
        ResX = machine.PixelsX;
        ResY = machine.PixelsY;
        ResinType = 0;
        UseIndividualLayerParameters = false;
        PrintTimeSeconds = (uint)profile.CalculatePrintSeconds(machine, layerCount);
        reservedFieldA = (uint)profile.TransitionLayers;
        LayersCount = (uint)layerCount;
        // 224 x 168 preview, 42 dpi, plain little-endian 16-bit pixels (no runs), the form
        // WriteBody reads back by size.
        previewWidth = 224;
        previewHeight = 42;
        previewDepth = 168;
        // The resized copy is disposed at the end of this block, so its bytes must be encoded into
        // previewData inside it.
        using (SKBitmap bitmap = SkiaHelpers.ResizeBitmap(preview, previewWidth, previewDepth))
        {
            previewData = PixelRunCodec.EncodeRgb555Runs(SkiaHelpers.GetPixelBytes(bitmap, false), false, false);
        }
        // The 12 covers previewWidth, previewHeight and previewDepth, which are written before the
        // pixels.
        settingsFieldA = (uint)previewData.Length + 12U;
        // E.g. 100 layers give 4 + 3200 = 3204.
        layerTableField = 4U + 32U * LayersCount;

        // File mark: magic, version, table count and the addresses, 48 bytes in version 515.
        uint markLength = 48U + (Version >= 516U ? 4U : 0U) + (Version >= 517U ? 4U : 0U) + (Version >= 518U ? 8U : 0U);
        reserved4 = Version >= 518U ? 9U : Version >= 517U ? 7U : Version >= 516U ? 6U : 4U;
        // Must match the count of header values WriteHeader writes for the version, e.g. 80 + 4 +
        // 8 + 4 = 96 for 518.
        headerFieldD = 80U + (Version >= 516U ? 4U : 0U) + (Version >= 517U ? 8U : 0U) + (Version >= 518U ? 4U : 0U);
        headerFlagA = markLength;
        // E.g. in version 515: 48 + 12 + 4 + 80 = 144.
        headerFieldA = headerFlagA + 12U + 4U + headerFieldD;
        // The preview pixels end 16 bytes (mark and length) plus the section length after its
        // start; the 28-byte grey level table follows them.
        headerFieldB = Version >= 516U ? headerFieldA + 16U + settingsFieldA : 0U;
        // The 4 + 4 + 16 + 4 = 28 bytes are Unknown4, Unknown5, the Unknown6 table and Unknown7.
        // E.g. with a 75264-byte preview (224 × 168 × 2) in version 515: 144 + 16 + 75276 + 28 =
        // 75464.
        settingsOffset = headerFieldA + 16U + settingsFieldA + 4U + 4U + (uint)Unknown6.Length + 4U;
        // Continuing the example with 100 layers: 75464 + 16 + 3204 = 78684, which is the
        // layer-image address for version 515.
        uint next = settingsOffset + 12U + 4U + layerTableField;
        if (Version >= 516U)
        {
            // Lift and retract in two stages for the bottom and normal layers; the second stage
            // is the fast one when the profile lifts in two stages, else it has no height.
            BottomLiftHeight1 = profile.ZLiftDistanceBottom;
            BottomLiftSpeed1 = profile.ZLiftSpeedBottom / 60f;
            BottomRetractSpeed1 = profile.ZLiftSpeedRetractBottom / 60f;
            // Without two-stage lifting, the second stage has height 0 and simply repeats the
            // first stage's speeds.
            BottomLiftHeight2 = profile.TwoStageLifting ? profile.ZLiftDistanceFastBottom : 0f;
            BottomLiftSpeed2 = (profile.TwoStageLifting ? profile.ZLiftSpeedFastBottom : profile.ZLiftSpeedBottom) / 60f;
            BottomRetractSpeed2 = (profile.TwoStageLifting ? profile.ZLiftSpeedRetractFastBottom : profile.ZLiftSpeedRetractBottom) / 60f;
            LiftHeight1 = profile.ZLiftDistance;
            LiftSpeed1 = profile.ZLiftSpeed / 60f;
            RetractSpeed1 = profile.ZLiftSpeedRetract / 60f;
            LiftHeight2 = profile.TwoStageLifting ? profile.ZLiftDistanceFast : 0f;
            LiftSpeed2 = (profile.TwoStageLifting ? profile.ZLiftSpeedFast : profile.ZLiftSpeed) / 60f;
            RetractSpeed2 = (profile.TwoStageLifting ? profile.ZLiftSpeedRetractFast : profile.ZLiftSpeedRetract) / 60f;
            // A null name becomes an empty string; an empty padded result is replaced by 96 zero
            // bytes so the fixed section length still holds.
            MachineName = TextUtils.PadToBytes(machine.Name ?? string.Empty, 96, 0);
            if (MachineName.Length == 0)
            {
                MachineName = new byte[96];
            }
            DisplayWidth = machine.SizeX;
            DisplayHeight = machine.SizeY;
            MachineZ = machine.SizeZ;
            pixelWidthMicron = XyPixel;
            pixelHeightMicron = machine.SizeY / machine.PixelsY * 1000f;
            // The machine section's length counts its mark and length; version 518 adds 68 bytes.
            MachineLength = 156U + (Version >= 518U ? 68U : 0U);
            // Extra section: mark, length, two lift tables of a count and six floats, 72 bytes.
            extendedOffset = next;
            // 72 is the extra section's full size, so the machine section follows it directly; the
            // next section then starts 156 (or 224 in 518) bytes later.
            SetExtendedFieldOne(extendedOffset + 72U);
            next = ExtendedFieldOne() + MachineLength;
        }
        if (Version >= 517U)
        {
            // Software section (164 bytes), then the model section: mark, length and 32 bytes.
            SetExtendedFieldTwo(next);
            // Skips the 164-byte software section and the 48-byte model section (12 + 4 + 32), 212
            // bytes in all.
            next += previewFieldA + 12U + 4U + LayerDataOffset();
        }
        if (Version >= 518U)
        {
            // Second layer table: mark, length, count and flag, then 44 bytes per layer.
            SetExtendedFieldThree(next);
            // E.g. 100 layers: LastOffsetA = 4408 and the table takes 24 + 4400 = 4424 bytes.
            SetLastOffsetA(8U + 44U * LayersCount);
            SetLastOffsetB(LayersCount);
            next += 12U + 4U + 4U + 4U + 44U * LayersCount;
            // Second preview, 320 x 190, in the same pixel form as the first.
            SetExtendedFieldFour(next);
            // The second preview's middle field copies the first preview's previewHeight value.
            lastFieldC = previewHeight;
            using (SKBitmap bitmap = SkiaHelpers.ResizeBitmap(preview, lastWidth, lastHeight))
            {
                lastImageData = PixelRunCodec.EncodeRgb555Runs(SkiaHelpers.GetPixelBytes(bitmap, false), false, false);
            }
            // As with settingsFieldA, 12 covers the width, middle and height ints ahead of the
            // pixels.
            lastFieldB = (uint)lastImageData.Length + 12U;
            next += 12U + 4U + lastFieldB;
        }
        // The layer images start right after the header sections.
        headerFieldC = next;
    }
    /// <summary>
    /// Every optional block in WriteHeader and WriteBody tests this with &gt;=, so each version
    /// adds its fields on top of all the earlier ones.
    /// </summary>
    [ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("Version")]
    public uint Version
    {
        get
        {
            return version;
        }
        set
        {
			version = value;
		}
    }

    /// <summary>
    /// The four extended address pairs are set by the constructor or by WriteBody and written into
    /// the mark by WriteHeader.
    /// </summary>
    public uint ExtendedFieldOne()
    {
        return extendedFieldOne;
    }

    public void SetExtendedFieldOne(uint value)
    {
        extendedFieldOne = value;
    }

    public uint ExtendedFieldTwo()
    {
        return extendedFieldTwo;
    }

    public void SetExtendedFieldTwo(uint value)
    {
        extendedFieldTwo = value;
    }

    public uint ExtendedFieldThree()
    {
        return extendedFieldThree;
    }

    public void SetExtendedFieldThree(uint value)
    {
        extendedFieldThree = value;
    }

    public uint ExtendedFieldFour()
    {
        return extendedFieldFour;
    }

    public void SetExtendedFieldFour(uint value)
    {
        extendedFieldFour = value;
    }
    [ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("xyPixel")]
    public float XyPixel
    {
        get
        {
            return xyPixel;
        }
        set
        {
			xyPixel = value;
		}
    }
    [ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("ZThickness")]
    public float ZThickness
    {
        get
        {
            return zThickness;
        }
        set
        {
			zThickness = value;
		}
    }
    [LocalizedCategory("Exposure")]
    [LocalizedDescription("ExposureTime")]
    public float ExposureTime
    {
        get
        {
            return exposureTime;
        }
        set
        {
			exposureTime = value;
		}
    }
    [LocalizedCategory("Exposure")]
    [LocalizedDescription("OffTime")]
    public float OffTime
    {
        get
        {
            return offTime;
        }
        set
        {
			offTime = value;
		}
    }
    [LocalizedCategory("Exposure")]
    [LocalizedDescription("BottomExposure")]
    public float BottomExposure
    {
        get
        {
            return bottomExposure;
        }
        set
        {
			bottomExposure = value;
		}
    }
    /// <summary>
    /// Kept as a float to match its 4-byte float slot in the header.
    /// </summary>
    [LocalizedCategory("Exposure")]
    [LocalizedDescription("BottomLayers")]
    public float BottomLayers
    {
        get
        {
            return bottomLayers;
        }
        set
        {
			bottomLayers = value;
		}
    }
    [LocalizedCategory("Movement")]
    [LocalizedDescription("ZUpHeight")]
    public float ZUpHeight
    {
        get
        {
            return zUpHeight;
        }
        set
        {
			zUpHeight = value;
		}
    }
    [LocalizedCategory("Movement")]
    [LocalizedDescription("ZUpSpeed")]
    public float ZUpSpeed
    {
        get
        {
            return zUpSpeed;
        }
        set
        {
			zUpSpeed = value;
		}
    }
    [LocalizedCategory("Movement")]
    [LocalizedDescription("ZDownSpeed")]
    public float ZDownSpeed
    {
        get
        {
            return zDownSpeed;
        }
        set
        {
			zDownSpeed = value;
		}
    }
    [ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("Volume")]
    public float Volume
    {
        get
        {
            return volume;
        }
        set
        {
			volume = value;
		}
    }
    [ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("antiAliasingLevel")]
    public int AntiAliasingLevel
    {
        get
        {
            return antiAliasingLevel;
        }
        set
        {
			antiAliasingLevel = value;
		}
    }
    [ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("ResX")]
    public int ResX
    {
        get
        {
            return resX;
        }
        set
        {
			resX = value;
		}
    }
    [ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("ResY")]
    public int ResY
    {
        get
        {
            return resY;
        }
        set
        {
			resY = value;
		}
    }
    [ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("Weight")]
    public float Weight
    {
        get
        {
            return weight;
        }
        set
        {
			weight = value;
		}
    }
    [ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("Price")]
    public float Price
    {
        get
        {
            return price;
        }
        set
        {
			price = value;
		}
    }
    [ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("ResinType")]
    public int ResinType
    {
        get
        {
            return resinType;
        }
        set
        {
			resinType = value;
		}
    }
    [ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("UseIndividualLayerParameters")]
    public bool UseIndividualLayerParameters
    {
        get
        {
            return useIndividualLayerParameters;
        }
        set
        {
			useIndividualLayerParameters = value;
		}
    }
    [ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("PrintTimeSeconds")]
    public uint PrintTimeSeconds
    {
        get
        {
            return printTimeSeconds;
        }
        set
        {
			printTimeSeconds = value;
		}
    }

    [ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("Unknown1")]
    public ushort Unknown1
    {
        get
        {
            return unknown1;
        }
        set
        {
			unknown1 = value;
		}
    }
    [ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("Unknown2")]
    public ushort Unknown2
    {
        get
        {
            return unknown2;
        }
        set
        {
			unknown2 = value;
		}
    }
    [ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("Unknown3")]
    public uint Unknown3
    {
        get
        {
            return unknown3;
        }
        set
        {
			unknown3 = value;
		}
    }
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("Inteligent mode")]
    public bool IntelligentMode
    {
        get
        {
            return intelligentMode;
        }
        set
        {
			intelligentMode = value;
		}
    }
    [LocalizedDescription("Unknown4")]
    public uint Unknown4
    {
        get
        {
            return unknown4;
        }
        set
        {
			unknown4 = value;
		}
    }
    [LocalizedDescription("Unknown5")]
    public uint Unknown5
    {
        get
        {
            return unknown5;
        }
        set
        {
			unknown5 = value;
		}
    }
    [LocalizedDescription("Unknown6")]
    public byte[] Unknown6
    {
        get
        {
            return unknown6;
        }
        set
        {
			unknown6 = value;
		}
    }
    [LocalizedDescription("Unknown7")]
    public uint Unknown7
    {
        get
        {
            return unknown7;
        }
        set
        {
			unknown7 = value;
		}
    }
    [ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("LayersCount")]
    public uint LayersCount
    {
        get
        {
            return layersCount;
        }
        set
        {
			layersCount = value;
		}
    }
    [LocalizedDescription("Unknown8")]
    public uint Unknown8
    {
        get
        {
            return unknown8;
        }
        set
        {
			unknown8 = value;
		}
    }
    [LocalizedDescription("Unknown9")]
    public uint Unknown9
    {
        get
        {
            return unknown9;
        }
        set
        {
			unknown9 = value;
		}
    }
    [LocalizedDescription("BottomLiftHeight1")]
    public float BottomLiftHeight1
    {
        get
        {
            return bottomLiftHeight1;
        }
        set
        {
			bottomLiftHeight1 = value;
		}
    }
    [LocalizedDescription("BottomLiftSpeed1")]
    public float BottomLiftSpeed1
    {
        get
        {
            return bottomLiftSpeed1;
        }
        set
        {
			bottomLiftSpeed1 = value;
		}
    }
    [LocalizedDescription("BottomRetractSpeed1")]
    public float BottomRetractSpeed1
    {
        get
        {
            return bottomRetractSpeed1;
        }
        set
        {
			bottomRetractSpeed1 = value;
		}
    }
    [LocalizedDescription("BottomLiftHeight2")]
    public float BottomLiftHeight2
    {
        get
        {
            return bottomLiftHeight2;
        }
        set
        {
			bottomLiftHeight2 = value;
		}
    }
    [LocalizedDescription("BottomLiftSpeed2")]
    public float BottomLiftSpeed2
    {
        get
        {
            return bottomLiftSpeed2;
        }
        set
        {
			bottomLiftSpeed2 = value;
		}
    }
    [LocalizedDescription("BottomRetractSpeed2")]
    public float BottomRetractSpeed2
    {
        get
        {
            return bottomRetractSpeed2;
        }
        set
        {
			bottomRetractSpeed2 = value;
		}
    }
    [LocalizedDescription("Unknown2")]
    public uint Unknown2Value
    {
        get
        {
            return unknown2Value;
        }
        set
        {
			unknown2Value = value;
		}
    }
    [LocalizedDescription("LiftHeight1")]
    public float LiftHeight1
    {
        get
        {
            return liftHeight1;
        }
        set
        {
			liftHeight1 = value;
		}
    }
    [LocalizedDescription("LiftSpeed1")]
    public float LiftSpeed1
    {
        get
        {
            return liftSpeed1;
        }
        set
        {
			liftSpeed1 = value;
		}
    }
    [LocalizedDescription("RetractSpeed1")]
    public float RetractSpeed1
    {
        get
        {
            return retractSpeed1;
        }
        set
        {
			retractSpeed1 = value;
		}
    }
    [LocalizedDescription("LiftHeight2")]
    public float LiftHeight2
    {
        get
        {
            return liftHeight2;
        }
        set
        {
			liftHeight2 = value;
		}
    }
    [LocalizedDescription("LiftSpeed2")]
    public float LiftSpeed2
    {
        get
        {
            return liftSpeed2;
        }
        set
        {
			liftSpeed2 = value;
		}
    }
    [LocalizedDescription("RetractSpeed2")]
    public float RetractSpeed2
    {
        get
        {
            return retractSpeed2;
        }
        set
        {
			retractSpeed2 = value;
		}
    }
    [LocalizedDescription("MachineLength")]
    public uint MachineLength
    {
        get
        {
            return machineLength;
        }
        set
        {
			machineLength = value;
		}
    }
    [LocalizedDescription("MachineName")]
    public byte[] MachineName
    {
        get
        {
            return machineName;
        }
        set
        {
			machineName = value;
		}
    }
    [LocalizedDescription("LayerImageFormat")]
    public byte[] LayerImageFormat
    {
        get
        {
            return layerImageFormat;
        }
        set
        {
			layerImageFormat = value;
		}
    }
    [LocalizedDescription("MaxAntialiasingLevel")]
    public uint MaxAntialiasingLevel
    {
        get
        {
            return maxAntialiasingLevel;
        }
        set
        {
			maxAntialiasingLevel = value;
		}
    }
    [LocalizedDescription("PropertyFields")]
    public uint PropertyFieldCount
    {
        get
        {
            return propertyFieldCount;
        }
        set
        {
			propertyFieldCount = value;
		}
    }
    [LocalizedDescription("DisplayWidth")]
    public float DisplayWidth
    {
        get
        {
            return displayWidth;
        }
        set
        {
			displayWidth = value;
		}
    }
    [LocalizedDescription("DisplayHeight")]
    public float DisplayHeight
    {
        get
        {
            return displayHeight;
        }
        set
        {
			displayHeight = value;
		}
    }
    [LocalizedDescription("MachineZ")]
    public float MachineZ
    {
        get
        {
            return machineZ;
        }
        set
        {
			machineZ = value;
		}
    }
    [LocalizedDescription("MaxFileVersion")]
    public uint MaxFileVersion
    {
        get
        {
            return maxFileVersion;
        }
        set
        {
			maxFileVersion = value;
		}
    }
    [LocalizedDescription("MachineBackground")]
    public uint MachineBackground
    {
        get
        {
            return machineBackground;
        }
        set
        {
			machineBackground = value;
		}
    }

    /// <summary>
    /// Added by the constructor to place the section after the model values; WriteBody replaces it
    /// with the stored value.
    /// </summary>
    public uint LayerDataOffset()
    {
        return layerDataOffset;
    }

    public void SetLayerDataOffset(uint value)
    {
        layerDataOffset = value;
    }
    [LocalizedDescription("Model Min X")]
    public float ModelMinX
    {
        get
        {
            return modelMinX;
        }
        set
        {
			modelMinX = value;
		}
    }
    [LocalizedDescription("Model Min Y")]
    public float ModelMinY
    {
        get
        {
            return modelMinY;
        }
        set
        {
			modelMinY = value;
		}
    }
    [LocalizedDescription("Model Min Z")]
    public float ModelMinZ
    {
        get
        {
            return modelMinZ;
        }
        set
        {
			modelMinZ = value;
		}
    }
    [LocalizedDescription("Model Max X")]
    public float ModelMaxX
    {
        get
        {
            return modelMaxX;
        }
        set
        {
			modelMaxX = value;
		}
    }
    [LocalizedDescription("Model Max Y")]
    public float ModelMaxY
    {
        get
        {
            return modelMaxY;
        }
        set
        {
			modelMaxY = value;
		}
    }
    [LocalizedDescription("Model Max Z")]
    public float ModelMaxZ
    {
        get
        {
            return modelMaxZ;
        }
        set
        {
			modelMaxZ = value;
		}
    }
    [LocalizedDescription("Supports enabled")]
    public uint SupportsEnabled
    {
        get
        {
            return supportsEnabled;
        }
        set
        {
			supportsEnabled = value;
		}
    }
    [LocalizedDescription("Supports density")]
    public float SupportsDensity
    {
        get
        {
            return supportsDensity;
        }
        set
        {
			supportsDensity = value;
		}
    }

    public uint LastOffsetA()
    {
        return lastOffsetA;
    }

    public void SetLastOffsetA(uint value)
    {
        lastOffsetA = value;
    }

    public uint LastOffsetB()
    {
        return lastOffsetB;
    }

    public void SetLastOffsetB(uint value)
    {
        lastOffsetB = value;
    }

    public uint LastFieldA()
    {
        return lastFieldA;
    }

    public void SetLastFieldA(uint value)
    {
        lastFieldA = value;
    }

    /// <summary>
    /// Two bytes per pixel, e.g. 224 × 168 × 2 = 75264. Long arithmetic keeps large stored sizes
    /// from overflowing int, and a negative size throws InvalidDataException.
    /// </summary>
    private static long ImageByteCount(int width, int height)
    {
        if (width < 0 || height < 0)
            throw new InvalidDataException();
        return (long)width * height * 2;
    }

    /// <summary>
    /// BinaryReader.ReadBytes returns a short array at end of stream instead of throwing, so counts
    /// beyond the remaining bytes, or beyond int range, are turned into InvalidDataException here.
    /// </summary>
    private static byte[] ReadExact(BinaryReader r, long count)
    {
        Stream s = r.BaseStream;
        if (count < 0 || count > int.MaxValue || count > s.Length - s.Position)
            throw new InvalidDataException();
        return r.ReadBytes((int)count);
    }

    /// <summary>
    /// An offset equal to the stream length is accepted; anything outside 0..Length throws
    /// InvalidDataException before the position moves.
    /// </summary>
    private static void SeekTo(BinaryReader r, long offset)
    {
        if (offset < 0 || offset > r.BaseStream.Length)
            throw new InvalidDataException();
        r.BaseStream.Position = offset;
    }

    /// <summary>
    /// Each record's index comes from Slices.Count, so numbering continues from any records already
    /// in the list. ZUpHeight and ZDownSpeed must be set before this runs.
    /// </summary>
    public override void LoadSlices(List<Layer> layers)
    {
        foreach (Layer b in layers)
        {
            LayerRecord left = new LayerRecord(Slices.Count, b.ZMm, b.TMm, b.ExposureTimeSeconds, ZUpHeight, ZDownSpeed);
            left.AssignParts(b.GetParts());
            Slices.Add(left);
        }
    }

    /// <summary>
    /// Writes little-endian in exactly the order the constructor's address sums assume. Leaving the
    /// writer undisposed keeps s open, since disposing a BinaryWriter also closes its stream.
    /// </summary>
    protected override void WriteHeader(Stream s)
    {
        BinaryWriter w = new BinaryWriter(s);
        w.Write(Magic);
        w.Write(Version);
        w.Write(reserved4);
        w.Write(headerFlagA);
        w.Write(headerFlagB);
        w.Write(headerFieldA);
        w.Write(headerFieldB);
        w.Write(settingsOffset);
        w.Write(extendedOffset);
        if (Version >= 516U) 
            w.Write(ExtendedFieldOne());
        w.Write(headerFieldC);
        if (Version >= 517U)
            w.Write(ExtendedFieldTwo());

        if (Version >= 518U)
        {
            w.Write(ExtendedFieldThree());
            w.Write(ExtendedFieldFour());
        }
        w.Write(headerBlobA);
        w.Write(headerFieldD);
        w.Write(XyPixel);
        w.Write(ZThickness);
        w.Write(ExposureTime);
        w.Write(OffTime);
        w.Write(BottomExposure);
        w.Write(BottomLayers);
        w.Write(ZUpHeight);
        w.Write(ZUpSpeed);
        w.Write(ZDownSpeed);
        w.Write(Volume);
        w.Write(AntiAliasingLevel);
        w.Write(ResX);
        w.Write(ResY);
        w.Write(Weight);
        w.Write(Price);
        w.Write(ResinType);
        // Convert.ToUInt32 turns the bool into 0 or 1 in a 4-byte slot.
        w.Write(Convert.ToUInt32(UseIndividualLayerParameters));
        w.Write(PrintTimeSeconds);
        w.Write(reservedFieldA);
        w.Write(reservedFieldB);
        if (Version >= 516U)
            w.Write(reservedFieldC);
        if (Version >= 517U)
        {
            w.Write(Unknown1);
            w.Write(Unknown2);
            w.Write(Unknown3);
        }
        if (Version >= 518U)
            w.Write(Convert.ToUInt32(IntelligentMode));
        w.Write(settingsBlobA);
        w.Write(settingsFieldA);
        w.Write(previewWidth);
        w.Write(previewHeight);
        w.Write(previewDepth);
        w.Write(previewData);
        // True for every version the constructor picks; a file read with a lower version omits
        // this block.
        if (Version >= 515U)
        {
            w.Write(Unknown4);
            w.Write(Unknown5);
            // The byte count here must equal Unknown5, because WriteBody reads Unknown5 bytes
            // back.
            foreach (byte b in Unknown6)
                w.Write(b);
            w.Write(Unknown7);
        }
        w.Write(layerTableBlob);
        w.Write(layerTableField);
        w.Write(LayersCount);
        // Layer entries are written as 32 zero bytes each, the size counted in layerTableField.
        var a2 = new byte[32 * LayersCount];
        s.Write(a2, 0, a2.Length);
        if (Version >= 516U)
        {
            w.Write(machineBlob);
            w.Write(Unknown8);
            w.Write(Unknown9);
            w.Write(BottomLiftHeight1);
            w.Write(BottomLiftSpeed1);
            w.Write(BottomRetractSpeed1);
            w.Write(BottomLiftHeight2);
            w.Write(BottomLiftSpeed2);
            w.Write(BottomRetractSpeed2);
            w.Write(Unknown2Value);
            w.Write(LiftHeight1);
            w.Write(LiftSpeed1);
            w.Write(RetractSpeed1);
            w.Write(LiftHeight2);
            w.Write(LiftSpeed2);
            w.Write(RetractSpeed2);
            w.Write(machineBlobB);
            w.Write(MachineLength);
            // MachineName must be 96 bytes and LayerImageFormat 16 bytes, or MachineLength and
            // every later address shift.
            w.Write(MachineName);
            w.Write(LayerImageFormat);
            w.Write(MaxAntialiasingLevel);
            w.Write(PropertyFieldCount);
            w.Write(DisplayWidth);
            w.Write(DisplayHeight);
            w.Write(MachineZ);
            w.Write(MaxFileVersion);
            w.Write(MachineBackground);
            if (Version >= 518U)
            {
                w.Write(pixelWidthMicron);
                w.Write(pixelHeightMicron);
                w.Write(extFieldA);
                w.Write(extFieldB);
                w.Write(extFieldC);
                w.Write(extFieldD);
                w.Write(extFieldE);
                w.Write(extFieldF);
                w.Write(extFieldG);
                w.Write(extFieldH);
                w.Write(displayCount);
                w.Write(extFieldJ);
                w.Write(extShortA);
                w.Write(extShortB);
                w.Write(extFieldM);
                w.Write(extFieldN);
                w.Write(extFieldO);
                w.Write(extFieldP);
            }
        }
        if (Version >= 517U)
        {
            w.Write(previewBlobA);
            w.Write(previewFieldA);
            w.Write(previewBlobB);
            w.Write(previewBlobC);
            w.Write(previewBlobD);
            w.Write(previewBlobE);
            w.Write(LayerDataOffset());
            w.Write(ModelMinX);
            w.Write(ModelMinY);
            w.Write(ModelMinZ);
            w.Write(ModelMaxX);
            w.Write(ModelMaxY);
            w.Write(ModelMaxZ);
            w.Write(SupportsEnabled);
            w.Write(SupportsDensity);
        }
        if (Version >= 518U)
        {
            w.Write(lastBlobA);
            w.Write(LastOffsetA());
            w.Write(LastOffsetB());
            w.Write(LastFieldA());

            // The second table's entries are 44 zero bytes each, matching the constructor's 44 ×
            // LayersCount.
            var a3 = new byte[44 * LayersCount];
            s.Write(a3, 0, a3.Length);
            w.Write(lastBlobB);
            w.Write(lastFieldB);
            w.Write(lastWidth);
            w.Write(lastFieldC);
            w.Write(lastHeight);
            w.Write(lastImageData);
        }
    }

    /// <summary>
    /// Reads a file back into this object's fields. The mark and header are read in sequence; the
    /// extra, machine, second preview, second layer table and layer table are reached by seeking to
    /// stored addresses.
    /// </summary>
    protected override void WriteBody(Stream s)
    {
        BinaryReader r = new BinaryReader(s);
        // ReadUInt32 and ReadSingle throw EndOfStreamException on a truncated file, but
        // ReadBytes(12) just returns fewer bytes.
        Magic = r.ReadBytes(12);
        Version = r.ReadUInt32();
        reserved4 = r.ReadUInt32();
        headerFlagA = r.ReadUInt32();
        headerFlagB = r.ReadUInt32();
        headerFieldA = r.ReadUInt32();
        headerFieldB = r.ReadUInt32();
        settingsOffset = r.ReadUInt32();
        extendedOffset = r.ReadUInt32();
        if (Version >= 516u) 
            SetExtendedFieldOne(r.ReadUInt32());

        headerFieldC = r.ReadUInt32();

        if (Version >= 517u) 
            SetExtendedFieldTwo(r.ReadUInt32());

        if (Version >= 518u)
        {
            SetExtendedFieldThree(r.ReadUInt32());
            SetExtendedFieldFour(r.ReadUInt32());

        }
        headerBlobA = r.ReadBytes(12);
        headerFieldD = r.ReadUInt32();
        XyPixel = r.ReadSingle();
        ZThickness = r.ReadSingle();
        ExposureTime = r.ReadSingle();
        OffTime = r.ReadSingle();
        BottomExposure = r.ReadSingle();
        BottomLayers = r.ReadSingle();
        ZUpHeight = r.ReadSingle();
        ZUpSpeed = r.ReadSingle();
        ZDownSpeed = r.ReadSingle();
        Volume = r.ReadSingle();
        AntiAliasingLevel = r.ReadInt32();
        ResX = r.ReadInt32();
        ResY = r.ReadInt32();
        Weight = r.ReadSingle();
        Price = r.ReadSingle();
        ResinType = r.ReadInt32();
        UseIndividualLayerParameters = Convert.ToBoolean(r.ReadUInt32());
        PrintTimeSeconds = r.ReadUInt32();

        reservedFieldA = r.ReadUInt32();
        reservedFieldB = r.ReadUInt32();
        if (Version >= 516U)
            reservedFieldC = r.ReadUInt32();
        if (Version >= 517U)
        {
            Unknown1 = r.ReadUInt16();
            Unknown2 = r.ReadUInt16();
            Unknown3 = r.ReadUInt32();
        }
        if (Version >= 518U)
            IntelligentMode = Convert.ToBoolean(r.ReadUInt32());
        settingsBlobA = r.ReadBytes(12);
        settingsFieldA = r.ReadUInt32();
        previewWidth = r.ReadInt32();
        previewHeight = r.ReadInt32();
        previewDepth = r.ReadInt32();
        // Reads width × depth × 2 bytes, the plain 16-bit size, whatever settingsFieldA says.
        previewData = ReadExact(r, ImageByteCount(previewWidth, previewDepth));

        // The preview is expanded into a BGRA bitmap and added to the base's bitmap list first;
        // the 518 second preview, if present, is added after it.
        SKBitmap image = SkiaHelpers.CreateBitmapFromBytes(PixelRunCodec.ExpandRgb555Runs(previewWidth, previewDepth, previewData), previewWidth, previewDepth, new SKColorType?(SKColorType.Bgra8888));

        GetBitmaps().Add(image);
        if (Version >= 515U)

        {
            Unknown4 = r.ReadUInt32();
            Unknown5 = r.ReadUInt32();
            // Unknown5 gives the table's length, so a corrupt value throws InvalidDataException
            // from ReadExact.
            Unknown6 = ReadExact(r, Unknown5);
            Unknown7 = r.ReadUInt32();
        }

        // Fallback display size in mm from pixel count and microns, e.g. 2560 px at 50 µm gives
        // 128 mm; version 516 and up override it below.
        var left = ResX * XyPixel / 1000f;
        var right = ResY * XyPixel / 1000f;

        if (Version >= 516U)
        {
            // Only the extra section is found by seeking. The machine section is read straight
            // after it, not at ExtendedFieldOne, so the two must be adjacent.
            SeekTo(r, extendedOffset);
            machineBlob = r.ReadBytes(12);
            Unknown8 = r.ReadUInt32();
            Unknown9 = r.ReadUInt32();
            BottomLiftHeight1 = r.ReadSingle();
            BottomLiftSpeed1 = r.ReadSingle();
            BottomRetractSpeed1 = r.ReadSingle();
            BottomLiftHeight2 = r.ReadSingle();
            BottomLiftSpeed2 = r.ReadSingle();
            BottomRetractSpeed2 = r.ReadSingle();
            Unknown2Value = r.ReadUInt32();
            LiftHeight1 = r.ReadSingle();
            LiftSpeed1 = r.ReadSingle();
            RetractSpeed1 = r.ReadSingle();
            LiftHeight2 = r.ReadSingle();
            LiftSpeed2 = r.ReadSingle();
            RetractSpeed2 = r.ReadSingle();
            machineBlobB = r.ReadBytes(12);
            MachineLength = r.ReadUInt32();
            MachineName = r.ReadBytes(96);
            LayerImageFormat = r.ReadBytes(16);
            MaxAntialiasingLevel = r.ReadUInt32();
            PropertyFieldCount = r.ReadUInt32();
            DisplayWidth = r.ReadSingle();
            DisplayHeight = r.ReadSingle();
            MachineZ = r.ReadSingle();
            MaxFileVersion = r.ReadUInt32();
            MachineBackground = r.ReadUInt32();
            if (Version >= 518U)
            {
                pixelWidthMicron = r.ReadSingle();
                pixelHeightMicron = r.ReadSingle();
                extFieldA = r.ReadUInt32();
                extFieldB = r.ReadUInt32();
                extFieldC = r.ReadUInt32();
                extFieldD = r.ReadUInt32();
                extFieldE = r.ReadUInt32();
                extFieldF = r.ReadUInt32();
                extFieldG = r.ReadUInt32();
                extFieldH = r.ReadUInt32();
                displayCount = r.ReadUInt32();
                extFieldJ = r.ReadUInt32();
                extShortA = r.ReadUInt16();
                extShortB = r.ReadUInt16();
                extFieldM = r.ReadUInt32();
                extFieldN = r.ReadUInt32();
                extFieldO = r.ReadUInt32();
                extFieldP = r.ReadUInt32();
            }
            left = DisplayWidth;
            right = DisplayHeight;
        }
        // The software and model sections are read right after the machine section, without
        // seeking to ExtendedFieldTwo.
        if (Version >= 517U)
        {
            previewBlobA = r.ReadBytes(32);
            previewFieldA = r.ReadUInt32();
            previewBlobB = r.ReadBytes(32);
            previewBlobC = r.ReadBytes(64);
            previewBlobD = r.ReadBytes(32);
            previewBlobE = r.ReadBytes(12);
            SetLayerDataOffset(r.ReadUInt32());
            ModelMinX = r.ReadSingle();
            ModelMinY = r.ReadSingle();
            ModelMinZ = r.ReadSingle();
            ModelMaxX = r.ReadSingle();
            ModelMaxY = r.ReadSingle();
            ModelMaxZ = r.ReadSingle();
            SupportsEnabled = r.ReadUInt32();
            SupportsDensity = r.ReadSingle();
        }
        if (Version >= 518U)
        {
            // The second preview is read before the second layer table even though it lies after
            // it; the seeks make that order harmless.
            SeekTo(r, ExtendedFieldFour());
            lastBlobB = r.ReadBytes(12);
            lastFieldB = r.ReadUInt32();
            lastWidth = r.ReadInt32();
            lastFieldC = r.ReadInt32();
            lastHeight = r.ReadInt32();
            lastImageData = ReadExact(r, ImageByteCount(lastWidth, lastHeight));
            SKBitmap image2 = SkiaHelpers.CreateBitmapFromBytes(PixelRunCodec.ExpandRgb555Runs(lastWidth, lastHeight, lastImageData), lastWidth, lastHeight, new SKColorType?(SKColorType.Bgra8888));
            GetBitmaps().Add(image2);
        }
        if (Version >= 518U)
        {
            // Only the table's mark, length, count and flag are read; the 44-byte entries are
            // skipped.
            SeekTo(r, ExtendedFieldThree());
            lastBlobA = r.ReadBytes(12);
            SetLastOffsetA(r.ReadUInt32());
            SetLastOffsetB(r.ReadUInt32());
            SetLastFieldA(r.ReadUInt32());
        }

        // Only the layer count is taken from the layer table; its per-layer entries are not read.
        SeekTo(r, settingsOffset);
        layerTableBlob = r.ReadBytes(12);
        layerTableField = r.ReadUInt32();
        LayersCount = r.ReadUInt32();

        // Passes the display size in mm, the pixel resolution and the layer count to the base.
        SetSliceGeometry(left, right, ResX, ResY, (int)LayersCount);
    }

    /// <summary>
    /// Z is halfway through layer i: (i + 0.5) × ZThickness, e.g. i = 3 with 0.05 mm layers gives
    /// 0.175 mm. The record is written to s and also appended to Slices.
    /// </summary>
    protected override void WriteLayer(Stream s, int i)
    {
        LayerRecord t = new LayerRecord(i, 0.5f * ZThickness + i * ZThickness, ZThickness, 0f, 0f, 0f);
        t.WriteTo(s, this);
        Slices.Add(t);
    }
}
