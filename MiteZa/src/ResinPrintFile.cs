/*
 * Builds, writes and reads back a binary print file whose fixed 112-byte header holds absolute
 * offsets to two preview images, a 60-byte layer-settings block, a 76-byte table, an info text
 * and, for version 4, a disclaimer and a 464-byte extended table. The full constructor derives
 * every value and offset from a machine, a print profile and a snapshot; WriteHeader then
 * serializes them in exactly that layout, followed by 36 zeroed bytes per layer; WriteLayer adds
 * one record per layer index. The path-only constructor pairs with WriteBody, which reads the same
 * layout by seeking to each stored offset, checks section bounds and decodes both previews into
 * bitmaps. The offset fields are the shared state: whoever fills them last, the constructor or
 * WriteBody, decides where every section lands or is looked for.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using MiteZa.fsettings;
using SkiaSharp;

/// <summary>
/// Keeps each on-disk field as a private member behind a property. The same members are filled
/// either by the building constructor or by WriteBody, and are then consumed by WriteHeader, so a
/// field's width here must match the byte count assumed in the offset arithmetic.
/// </summary>
internal sealed class ResinPrintFile : FileExporter
{
    /// <summary>
    /// Written as the first four bytes. The constructor sets one of two fixed values depending on
    /// whether version 4 was requested.
    /// </summary>
    private int headerOne;

    private int version;

    private float bedXmm;

    private float bedYmm;

    private float bedZmm;

    /// <summary>
    /// Both flags are set to zero when building and are written as plain ints just after the bed
    /// size.
    /// </summary>
    public int startFlag;

    public int endFlag;

    private float heightTotal;

    private float layerHeightMilimeter;

    private float exposureTimeSeconds;

    private float exposureBottomTimeSeconds;

    private float offTimeSeconds;

    private int bottomLayers;

    private int resolutionX;

    private int resolutionY;

    /// <summary>
    /// 112 is the byte size of everything WriteHeader writes before the large preview header: 27
    /// four-byte values plus two shorts.
    /// </summary>
    public int largePreviewHeaderOffset;

    /// <summary>
    /// Points just past the last section WriteHeader writes with the BinaryWriter, which is where
    /// the 36-bytes-per-layer zero block starts; WriteBody leaves the stream positioned here.
    /// </summary>
    public int dataEndOffset;

    private int numberOfLayers;

    public int smallPreviewHeaderOffset;

    private int printTimeSeconds;

    private int projectType;

    /// <summary>
    /// The layer-settings block is 60 bytes: ten floats, BottomLayers and four padding ints. The
    /// two-line write and the read both depend on this count.
    /// </summary>
    public int layerDefsOffset;

    public int layerDefsSize;

    private int antiAliasingUnused;

    private short lightPwm;

    private short bottomLightPwm;

    private uint seed;

    /// <summary>
    /// The table is 76 bytes: seven floats, six ints, two floats, two uints and two padding ints.
    /// </summary>
    public int layerTableOffset;

    public int layerTableSize;

    private float volumeMl;

    private float weightG;

    private float costDollars;

    private float bottomLightOffDelay;

    private float lightOffDelay;

    /// <summary>
    /// These defaults of 5 and 300 are the values that remain when a file is read whose
    /// layer-settings block size is zero or negative, because WriteBody then skips that block.
    /// </summary>
    private float bottomLiftDistance = 5f;

    private float bottomLiftSpeed = 300f;

    private float liftingDistance = 5f;

    private float liftingSpeed = 300f;

    private float retractSpeed = 300f;

    /// <summary>
    /// Never assigned when building, so it is written as zero. On read it takes whatever the file
    /// holds.
    /// </summary>
    private int layerDefsPadding1;

    private int layerDefsPadding2;

    private int layerDefsPadding3;

    private int layerDefsPadding4;

    /// <summary>
    /// The seven table floats stay zero when building. WriteBody fills them from the file, and
    /// WriteHeader echoes them back.
    /// </summary>
    private float tableFloat1;

    private float tableFloat2;

    private float tableFloat3;

    private float tableFloat4;

    private float tableFloat5;

    private float tableFloat6;

    private float tableFloat7;

    private int infoTextOffset;

    private int infoTextLength;

    private int tableInt1;

    private int tableInt2;

    private int antiAliasLevel;

    private int tableInt3;

    private float tableFloat8;

    private float tableFloat9;

    private uint tableUInt1;

    /// <summary>
    /// Zero in the version 2 layout. WriteBody treats zero as "no extended table" even if the
    /// version is 4 or higher.
    /// </summary>
    private uint extendedTableOffset;

    private int tablePadding1;

    private int tablePadding2;

    private int largePreviewWidth;

    private int largePreviewHeight;

    private int largePreviewDataOffset;

    private int largePreviewDataLength;

    /// <summary>
    /// Holds the encoded preview bytes, not raw pixels. Its length feeds the offsets of every later
    /// section.
    /// </summary>
    private byte[] largePreviewData;

    private int smallPreviewWidth;

    private int smallPreviewHeight;

    private int smallPreviewDataOffset;

    private int smallPreviewDataLength;

    private byte[] smallPreviewData;

    /// <summary>
    /// Written verbatim after the table. Its length is stored in infoTextLength and shifts the
    /// disclaimer and extended table.
    /// </summary>
    private byte[] infoTextBytes;

    private float bottomRetractSpeed;

    private float bottomRetractSpeed2;

    private uint padding1;

    /// <summary>
    /// Both of these start at 4.0 and are never changed by the building constructor, so a newly
    /// built version 4 file carries 4.0 in both slots.
    /// </summary>
    private float four1 = 4.0f;

    private uint padding2;

    private float four2 = 4.0f;

    private float restTimeAfterRetract2;

    private float restTimeAfterLift;

    private float restTimeBeforeLift;

    private float bottomRetractHeight2;

    private float otherUnknown1;

    private uint otherUnknown2;

    /// <summary>
    /// Defaults to 5 and is written as-is in the extended table unless a read replaces it.
    /// </summary>
    private uint otherUnknown3 = 5U;

    private uint lastLayerIndex;

    private uint padding3;

    private uint padding4;

    private uint padding5;

    private uint padding6;

    private uint disclaimerAddress;

    /// <summary>
    /// The constructor also assumes 320 when it places the extended table after the disclaimer. The
    /// disclaimer text written in WriteHeader has to encode to this many bytes for
    /// extendedTableOffset to be where that table really starts.
    /// </summary>
    private uint disclaimerLength = 320U;

    /// <summary>
    /// Forms the tail of the 464-byte extended table: 80 bytes of fields plus these 384 bytes.
    /// </summary>
    private byte[] reserved = new byte[384];

    /// <summary>
    /// Derives the whole file layout up front, so every offset is fixed before any byte is written.
    /// The snapshot is resized and encoded twice, the version picks the header constant and layout,
    /// and profile values in thousandths are scaled down by 1000.
    /// </summary>
    public ResinPrintFile(int formatVersion, string path, Machine machine, PrintProfile profile, SKBitmap snapshot, int totalNrOfLayers, float volumeMilliliters)
      : base(machine, profile, path)
    {
        // The file starts out not prepared. Only the flag is set here.
        this.SetIsPrepared(false);
        this.SetFilePath(path, StringPool.GetString(313731876));
        // The large preview is always 400 by 300 and the small one always 200 by 125, whatever the
        // snapshot's aspect ratio.
        SKBitmap sKBitmap = SkiaHelpers.ResizeBitmap(snapshot, 400, 300);
        // Encoding must come before the offset arithmetic, because each section after a preview is
        // placed by that preview's encoded byte length.
        this.largePreviewData = PixelRunCodec.EncodeRgb555Runs(SkiaHelpers.GetPixelBytes(sKBitmap, false), false, true);
        this.largePreviewWidth = 400;
        this.largePreviewHeight = 300;
        this.largePreviewDataLength = this.largePreviewData.Length;
        SKBitmap sKBitmap2 = SkiaHelpers.ResizeBitmap(snapshot, 200, 125);
        this.smallPreviewData = PixelRunCodec.EncodeRgb555Runs(SkiaHelpers.GetPixelBytes(sKBitmap2, false), false, true);
        this.smallPreviewWidth = 200;
        this.smallPreviewHeight = 125;
        this.smallPreviewDataLength = this.smallPreviewData.Length;
        // Only formatVersion 4 selects the version 4 header. Any other value, including 3 or 5,
        // falls through to version 2.
        if (formatVersion == 4)
        {
            this.HeaderOne = 318570758;
            this.Version = 4;
        }
        else
        {
            this.HeaderOne = 318570630;
            this.Version = 2;
        }
        this.infoTextBytes = TextUtils.PadToBytes(StringPool.GetString(313564319), 0, 0);
        // Each preview section is a 32-byte header (width, height, data offset, data length and 16
        // zero bytes) followed by its data. For example, with 10000 encoded large-preview bytes
        // and 3000 small-preview bytes, the large data starts at 144, the small header at 10144,
        // the small data at 10176 and the layer block at 13176.
        this.largePreviewHeaderOffset = 112;
        this.largePreviewDataOffset = this.largePreviewHeaderOffset + 32;
        this.smallPreviewHeaderOffset = this.largePreviewHeaderOffset + 32 + this.largePreviewDataLength;
        this.smallPreviewDataOffset = this.smallPreviewHeaderOffset + 32;
        this.layerDefsOffset = this.smallPreviewHeaderOffset + 32 + this.smallPreviewDataLength;
        this.layerDefsSize = 60;
        // Continuing that example, the table starts at 13176 + 60 = 13236 and the info text at
        // 13236 + 76 = 13312.
        this.layerTableOffset = this.layerDefsOffset + 60;
        this.layerTableSize = 76;
        this.infoTextOffset = this.layerTableOffset + this.layerTableSize;
        this.infoTextLength = this.infoTextBytes.Length;
        // Version 4 puts a 320-byte disclaimer right after the info text and then the 464-byte
        // extended table. With a 20-byte info text in the example, the disclaimer is at 13332, the
        // extended table at 13652 and the data end at 14116. Version 2 ends at 13332.
        if (this.Version >= 4)
        {
            this.DisclaimerAddress = (uint)(this.layerTableOffset + this.layerTableSize + this.infoTextBytes.Length);
            this.DisclaimerLength = 320U;
            this.extendedTableOffset = (uint)(this.layerTableOffset + this.layerTableSize + this.infoTextBytes.Length + 320);
            this.dataEndOffset = (int)this.extendedTableOffset + 464;
        }
        else
        {
            this.extendedTableOffset = 0U;
            this.dataEndOffset = this.infoTextOffset + this.infoTextLength;
        }
        this.BedXmm = machine.SizeX;
        this.BedYmm = machine.SizeY;
        this.BedZmm = machine.SizeZ;
        this.startFlag = 0;
        this.endFlag = 0;
        // LayerThickness is scaled by 1/1000, so a thickness of 50 with 200 layers gives 0.05 per
        // layer and a total of 10.
        this.HeightTotal = totalNrOfLayers * ((float)profile.LayerThickness / 1000f);
        this.LayerHeightMilimeter = (float)profile.LayerThickness / 1000f;
        // Profile times are divided by 1000, so 8000 becomes 8 seconds, matching the Seconds in
        // the property names.
        this.ExposureTimeSeconds = profile.ExposureTime / 1000f;
        this.ExposureBottomTimeSeconds = profile.ExposureTimeBottom / 1000f;
        // The same profile value feeds both OffTimeSeconds and, further down, LightOffDelay.
        this.OffTimeSeconds = profile.ExposureOffTimeBetweenLayers / 1000f;
        this.BottomLayers = profile.ExposureNrOfBottomLayers;
        this.ResolutionX = machine.PixelsX;
        this.ResolutionY = machine.PixelsY;
        this.NumberOfLayers = totalNrOfLayers;
        // Depends on the machine and the layer count, so it must be computed after those are
        // known. The profile does the calculation.
        this.PrintTimeSeconds = profile.CalculatePrintSeconds(machine, totalNrOfLayers);
        this.ProjectType = 1;
        // This header value is fixed at 1. The profile's anti-aliasing setting goes into
        // AntiAliasLevel in the table instead.
        this.AntiAliasingUnused = 1;
        // byte.MaxValue is 255, stored in a short field and written as two bytes.
        this.LightPwm = byte.MaxValue;
        this.BottomLightPwm = byte.MaxValue;
        // The seed is always positive for files built here, so WriteLayer always applies its mask
        // on them. A seed of zero can only come from a file that was read.
        this.SetSeed((uint)RandomUtil.RandomBetween(100, 10000000));
        this.BottomLiftDistance = profile.ZLiftDistanceBottom;
        this.BottomLiftSpeed = profile.ZLiftSpeedBottom;
        this.LiftingDistance = profile.ZLiftDistance;
        this.LiftingSpeed = profile.ZLiftSpeed;
        this.RetractSpeed = profile.ZLiftSpeedRetract;
        // The incoming volume is divided by 1000. For example, 12500 gives 12.5.
        this.VolumeMl = volumeMilliliters / 1000f;
        // Weight and cost both scale the already-divided volume: with density 1.1 and cost 40000,
        // 12.5 gives a weight of 13.75 and a cost of 40 × 12.5 = 500.
        this.WeightG = (float)profile.Density * this.VolumeMl;
        this.CostDollars = (float)profile.Cost / 1000f * this.VolumeMl;
        this.BottomLightOffDelay = profile.ExposureOffTimeBetweenLayersBottom / 1000f;
        this.LightOffDelay = profile.ExposureOffTimeBetweenLayers / 1000f;
        // These table values are fixed constants for every built file and are written unchanged
        // into the table.
        this.tableInt1 = 15;
        this.tableInt2 = 0;
        // The profile's anti-aliasing setting is turned into a sample count by PrintProfile and
        // stored only in the table.
        this.AntiAliasLevel = PrintProfile.GetSampleCount(profile.AntiAliasing);
        this.tableInt3 = 17367040;
        this.tableFloat8 = 0f;
        this.tableFloat9 = 0f;
        this.tableUInt1 = 0U;
        // Only the first of the version 4 retract and rest values comes from the profile. The
        // others are set to zero.
        this.BottomRetractSpeed = profile.ZLiftSpeedRetractBottom;
        this.BottomRetractSpeed2 = 0f;
        this.RestTimeAfterRetract2 = 0f;
        this.RestTimeAfterLift = 0f;
        this.RestTimeBeforeLift = 0f;
        this.BottomRetractHeight2 = 0f;
        // The last layer index is taken from totalNrOfLayers, because the slices may not be
        // loaded yet while the file is still being built.
        this.LastLayerIndex = (uint)(totalNrOfLayers - 1);
    }

    /// <summary>
    /// Leaves every member at its initializer. Real values arrive only when WriteBody reads a
    /// stream.
    /// </summary>
    public ResinPrintFile(string path)
      : base(path)
    {
    }

    /// <summary>
    /// ReadOnlyAttribute from System.ComponentModel tells property designers such as PropertyGrid
    /// not to offer editing. It does not stop code from using the setter, which WriteBody relies
    /// on.
    /// </summary>
    [ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("header1")]
    public int HeaderOne
    {
        get
        {
            return this.headerOne;
        }

        set
        {
            this.headerOne = value;
        }
    }

    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("version")]
    [ReadOnly(true)]
    public int Version
    {
        get
        {
            return this.version;
        }

        set
        {
            this.version = value;
        }
    }

    [ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("bedXmm")]
    public float BedXmm
    {
        get
        {
            return this.bedXmm;
        }

        set
        {
            this.bedXmm = value;
        }
    }

    [ReadOnly(true)]
    [LocalizedDescription("bedYmm")]
    [LocalizedCategory("OtherFileProperties")]
    public float BedYmm
    {
        get
        {
            return this.bedYmm;
        }

        set
        {
            this.bedYmm = value;
        }
    }

    [ReadOnly(true)]
    [LocalizedDescription("bedZmm")]
    [LocalizedCategory("OtherFileProperties")]
    public float BedZmm
    {
        get
        {
            return this.bedZmm;
        }

        set
        {
            this.bedZmm = value;
        }
    }

    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("heightTotal")]
    [ReadOnly(true)]
    public float HeightTotal
    {
        get
        {
            return this.heightTotal;
        }

        set
        {
            this.heightTotal = value;
        }
    }

    [ReadOnly(true)]
    [LocalizedDescription("layerHeightMilimeter")]
    [LocalizedCategory("OtherFileProperties")]
    public float LayerHeightMilimeter
    {
        get
        {
            return this.layerHeightMilimeter;
        }

        set
        {
            this.layerHeightMilimeter = value;
        }
    }

    /// <summary>
    /// The Exposure and Movement properties carry no ReadOnly attribute, so they can be edited in a
    /// property designer. WriteHeader writes whatever value they hold at that moment.
    /// </summary>
    [LocalizedCategory("Exposure")]
    [LocalizedDescription("exposureTimeSeconds")]
    public float ExposureTimeSeconds
    {
        get
        {
            return this.exposureTimeSeconds;
        }

        set
        {
            this.exposureTimeSeconds = value;
        }
    }

    [LocalizedDescription("ExposureBottomTimeSeconds")]
    [LocalizedCategory("Exposure")]
    public float ExposureBottomTimeSeconds
    {
        get
        {
            return this.exposureBottomTimeSeconds;
        }

        set
        {
            this.exposureBottomTimeSeconds = value;
        }
    }

    [LocalizedDescription("offTimeSeconds")]
    [LocalizedCategory("Exposure")]
    public float OffTimeSeconds
    {
        get
        {
            return this.offTimeSeconds;
        }

        set
        {
            this.offTimeSeconds = value;
        }
    }

    [LocalizedCategory("Movement")]
    [LocalizedDescription("bottomLayers")]
    public int BottomLayers
    {
        get
        {
            return this.bottomLayers;
        }

        set
        {
            this.bottomLayers = value;
        }
    }

    [LocalizedDescription("resolutionX")]
    [LocalizedCategory("OtherFileProperties")]
    [ReadOnly(true)]
    public int ResolutionX
    {
        get
        {
            return this.resolutionX;
        }

        set
        {
            this.resolutionX = value;
        }
    }

    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("resolutionY")]
    [ReadOnly(true)]
    public int ResolutionY
    {
        get
        {
            return this.resolutionY;
        }

        set
        {
            this.resolutionY = value;
        }
    }

    [LocalizedDescription("numberOfLayers")]
    [LocalizedCategory("OtherFileProperties")]
    [ReadOnly(true)]
    public int NumberOfLayers
    {
        get
        {
            return this.numberOfLayers;
        }

        set
        {
            this.numberOfLayers = value;
        }
    }

    [LocalizedCategory("OtherFileProperties")]
    [ReadOnly(true)]
    [LocalizedDescription("printTimeSeconds")]
    public int PrintTimeSeconds
    {
        get
        {
            return this.printTimeSeconds;
        }

        set
        {
            this.printTimeSeconds = value;
        }
    }

    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("projectType")]
    [ReadOnly(true)]
    public int ProjectType
    {
        get
        {
            return this.projectType;
        }

        set
        {
            this.projectType = value;
        }
    }

    [LocalizedDescription("antiAliasingLevel_Unused")]
    [ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    public int AntiAliasingUnused
    {
        get
        {
            return this.antiAliasingUnused;
        }

        set
        {
            this.antiAliasingUnused = value;
        }
    }

    [LocalizedDescription("lightPWM")]
    [ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    public short LightPwm
    {
        get
        {
            return this.lightPwm;
        }

        set
        {
            this.lightPwm = value;
        }
    }

    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("bottomLightPWM")]
    [ReadOnly(true)]
    public short BottomLightPwm
    {
        get
        {
            return this.bottomLightPwm;
        }

        set
        {
            this.bottomLightPwm = value;
        }
    }

    /// <summary>
    /// The seed is reached through a getter method and SetSeed rather than a property. It is
    /// written in the header and decides whether WriteLayer masks slice data.
    /// </summary>
    public uint Seed()
    {
        return this.seed;
    }

    public void SetSeed(uint value)
    {
        this.seed = value;
    }

    [LocalizedDescription("bottomLiftDistance")]
    [LocalizedCategory("Movement")]
    public float BottomLiftDistance
    {
        get
        {
            return this.bottomLiftDistance;
        }

        set
        {
            this.bottomLiftDistance = value;
        }
    }

    [LocalizedDescription("bottomLiftSpeed")]
    [LocalizedCategory("Movement")]
    public float BottomLiftSpeed
    {
        get
        {
            return this.bottomLiftSpeed;
        }

        set
        {
            this.bottomLiftSpeed = value;
        }
    }

    [LocalizedCategory("Movement")]
    [LocalizedDescription("liftingDistance")]
    public float LiftingDistance
    {
        get
        {
            return this.liftingDistance;
        }

        set
        {
            this.liftingDistance = value;
        }
    }

    [LocalizedDescription("liftingSpeed")]
    [LocalizedCategory("Movement")]
    public float LiftingSpeed
    {
        get
        {
            return this.liftingSpeed;
        }

        set
        {
            this.liftingSpeed = value;
        }
    }

    [LocalizedCategory("Movement")]
    [LocalizedDescription("retractSpeed")]
    public float RetractSpeed
    {
        get
        {
            return this.retractSpeed;
        }

        set
        {
            this.retractSpeed = value;
        }
    }

    [ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("volumeMl")]
    public float VolumeMl
    {
        get
        {
            return this.volumeMl;
        }

        set
        {
            this.volumeMl = value;
        }
    }

    [LocalizedDescription("weightG")]
    [ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    public float WeightG
    {
        get
        {
            return this.weightG;
        }

        set
        {
            this.weightG = value;
        }
    }

    [LocalizedCategory("OtherFileProperties")]
    [ReadOnly(true)]
    [LocalizedDescription("costDollars")]
    public float CostDollars
    {
        get
        {
            return this.costDollars;
        }

        set
        {
            this.costDollars = value;
        }
    }

    [LocalizedCategory("Exposure")]
    [LocalizedDescription("bottomLightOffDelay")]
    public float BottomLightOffDelay
    {
        get
        {
            return this.bottomLightOffDelay;
        }

        set
        {
            this.bottomLightOffDelay = value;
        }
    }

    [LocalizedDescription("lightOffDelay")]
    [LocalizedCategory("Exposure")]
    public float LightOffDelay
    {
        get
        {
            return this.lightOffDelay;
        }

        set
        {
            this.lightOffDelay = value;
        }
    }

    /// <summary>
    /// Private, yet it still goes into the table and is read back from it.
    /// </summary>
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("antialias_level")]
    [ReadOnly(true)]
    private int AntiAliasLevel
    {
        get
        {
            return this.antiAliasLevel;
        }

        set
        {
            this.antiAliasLevel = value;
        }
    }

    /// <summary>
    /// Written and read only in the version 4 extended table. In the version 2 layout it has no
    /// place in the file.
    /// </summary>
    [LocalizedDescription("BottomRetractSpeed")]
    public float BottomRetractSpeed
    {
        get
        {
            return this.bottomRetractSpeed;
        }

        set
        {
            this.bottomRetractSpeed = value;
        }
    }

    [LocalizedDescription("BottomRetractSpeed2")]
    public float BottomRetractSpeed2
    {
        get
        {
            return this.bottomRetractSpeed2;
        }

        set
        {
            this.bottomRetractSpeed2 = value;
        }
    }

    [LocalizedDescription("Padding1")]
    public uint Padding1
    {
        get
        {
            return this.padding1;
        }

        set
        {
            this.padding1 = value;
        }
    }

    [LocalizedDescription("Four1")]
    public float Four1
    {
        get
        {
            return this.four1;
        }

        set
        {
            this.four1 = value;
        }
    }

    [LocalizedDescription("Padding2")]
    public uint Padding2
    {
        get
        {
            return this.padding2;
        }

        set
        {
            this.padding2 = value;
        }
    }

    [LocalizedDescription("Four2")]
    public float Four2
    {
        get
        {
            return this.four2;
        }

        set
        {
            this.four2 = value;
        }
    }

    [LocalizedDescription("RestTimeAfterRetract2")]
    public float RestTimeAfterRetract2
    {
        get
        {
            return this.restTimeAfterRetract2;
        }

        set
        {
            this.restTimeAfterRetract2 = value;
        }
    }

    [LocalizedDescription("RestTimeAfterLift")]
    public float RestTimeAfterLift
    {
        get
        {
            return this.restTimeAfterLift;
        }

        set
        {
            this.restTimeAfterLift = value;
        }
    }

    [LocalizedDescription("RestTimeBeforeLift")]
    public float RestTimeBeforeLift
    {
        get
        {
            return this.restTimeBeforeLift;
        }

        set
        {
            this.restTimeBeforeLift = value;
        }
    }

    [LocalizedDescription("BottomRetractHeight2")]
    public float BottomRetractHeight2
    {
        get
        {
            return this.bottomRetractHeight2;
        }

        set
        {
            this.bottomRetractHeight2 = value;
        }
    }

    [LocalizedDescription("OtherUnknown1")]
    public float OtherUnknown1
    {
        get
        {
            return this.otherUnknown1;
        }

        set
        {
            this.otherUnknown1 = value;
        }
    }

    [LocalizedDescription("OtherUnknown2")]
    public uint OtherUnknown2
    {
        get
        {
            return this.otherUnknown2;
        }

        set
        {
            this.otherUnknown2 = value;
        }
    }

    [LocalizedDescription("OtherUnknown3")]
    public uint OtherUnknown3
    {
        get
        {
            return this.otherUnknown3;
        }

        set
        {
            this.otherUnknown3 = value;
        }
    }

    [LocalizedDescription("LastLayerIndex")]
    public uint LastLayerIndex
    {
        get
        {
            return this.lastLayerIndex;
        }

        set
        {
            this.lastLayerIndex = value;
        }
    }

    [LocalizedDescription("Padding3")]
    public uint Padding3
    {
        get
        {
            return this.padding3;
        }

        set
        {
            this.padding3 = value;
        }
    }

    [LocalizedDescription("Padding4")]
    public uint Padding4
    {
        get
        {
            return this.padding4;
        }

        set
        {
            this.padding4 = value;
        }
    }

    [LocalizedDescription("Padding5")]
    public uint Padding5
    {
        get
        {
            return this.padding5;
        }

        set
        {
            this.padding5 = value;
        }
    }

    [LocalizedDescription("Padding6")]
    public uint Padding6
    {
        get
        {
            return this.padding6;
        }

        set
        {
            this.padding6 = value;
        }
    }

    [LocalizedDescription("DisclaimerAddress")]
    public uint DisclaimerAddress
    {
        get
        {
            return this.disclaimerAddress;
        }

        set
        {
            this.disclaimerAddress = value;
        }
    }

    [LocalizedDescription("DisclaimerLength")]
    public uint DisclaimerLength
    {
        get
        {
            return this.disclaimerLength;
        }

        set
        {
            this.disclaimerLength = value;
        }
    }

    /// <summary>
    /// WriteHeader writes this whole array. It must stay 384 bytes long for the extended table to
    /// end at dataEndOffset, where the per-layer zero block is expected.
    /// </summary>
    [LocalizedDescription("Reserved")]
    public byte[] Reserved
    {
        get
        {
            return this.reserved;
        }

        set
        {
            this.reserved = value;
        }
    }

    /// <summary>
    /// Turns loaded layers into slice records and appends them to Slices. Each record's index is
    /// the slice count before it is added, so layers already in Slices shift both the index and the
    /// bottom-layer decision.
    /// </summary>
    public override void LoadSlices(List<Layer> loadedLayers)
    {
        Layer layer = default;
        float layerExposure = default;
        foreach (Layer loadedLayer in loadedLayers)
        {
            layer = loadedLayer;
            float num;
            // With BottomLayers at 3 and Slices empty, records 0, 1 and 2 get BottomLightOffDelay,
            // and record 3 onward gets LightOffDelay.
            if (this.Slices.Count < this.BottomLayers)
            {
                num = this.BottomLightOffDelay;
            }
            else
            {
                num = this.LightOffDelay;
            }

            layerExposure = num;
            // Z, thickness and exposure come from the loaded layer. Only the off delay is decided
            // here.
            PartDataRecord item = new PartDataRecord(this.Slices.Count, layer.ZMm, layer.TMm, layer.ExposureTimeSeconds, layerExposure);
            item.AssignParts(layer.GetParts());
            this.Slices.Add(item);
        }
    }

    /// <summary>
    /// Writes every section in the order the constructor used to compute offsets, so adding,
    /// removing or resizing any write shifts every later section away from its stored offset.
    /// </summary>
    protected override void WriteHeader(Stream pngAndParamsFromPrintProfile)
    {
        // BinaryWriter writes numbers in little-endian order. The writer is not disposed here, and
        // disposing it would also close the stream.
        BinaryWriter binaryWriter = new BinaryWriter(pngAndParamsFromPrintProfile);
        // The fixed 112-byte header runs from here through layerTableSize.
        binaryWriter.Write(this.HeaderOne);
        binaryWriter.Write(this.Version);
        binaryWriter.Write(this.BedXmm);
        binaryWriter.Write(this.BedYmm);
        binaryWriter.Write(this.BedZmm);
        binaryWriter.Write(this.startFlag);
        binaryWriter.Write(this.endFlag);
        binaryWriter.Write(this.HeightTotal);
        binaryWriter.Write(this.LayerHeightMilimeter);
        binaryWriter.Write(this.ExposureTimeSeconds);
        binaryWriter.Write(this.ExposureBottomTimeSeconds);
        binaryWriter.Write(this.OffTimeSeconds);
        // BottomLayers is written here and again in the layer-settings block. WriteBody reads
        // both, and the second value wins when the block is present.
        binaryWriter.Write(this.BottomLayers);
        binaryWriter.Write(this.ResolutionX);
        binaryWriter.Write(this.ResolutionY);
        // These offsets are absolute positions from the start of the stream, which is how
        // WriteBody finds each section.
        binaryWriter.Write(this.largePreviewHeaderOffset);
        binaryWriter.Write(this.dataEndOffset);
        binaryWriter.Write(this.NumberOfLayers);
        binaryWriter.Write(this.smallPreviewHeaderOffset);
        binaryWriter.Write(this.PrintTimeSeconds);
        binaryWriter.Write(this.ProjectType);
        binaryWriter.Write(this.layerDefsOffset);
        binaryWriter.Write(this.layerDefsSize);
        binaryWriter.Write(this.AntiAliasingUnused);
        binaryWriter.Write(this.LightPwm);
        binaryWriter.Write(this.BottomLightPwm);
        binaryWriter.Write(this.Seed());
        binaryWriter.Write(this.layerTableOffset);
        binaryWriter.Write(this.layerTableSize);

        // The large preview header starts at offset 112, right after the header fields.
        binaryWriter.Write(this.largePreviewWidth);
        binaryWriter.Write(this.largePreviewHeight);
        binaryWriter.Write(this.largePreviewDataOffset);
        binaryWriter.Write(this.largePreviewDataLength);

        // Writes 16 zero bytes to complete each 32-byte preview header. The same buffer is reused
        // for the small preview.
        byte[] buffer = new byte[16];
        binaryWriter.Write(buffer);
        binaryWriter.Write(this.largePreviewData);
        binaryWriter.Write(this.smallPreviewWidth);
        binaryWriter.Write(this.smallPreviewHeight);
        binaryWriter.Write(this.smallPreviewDataOffset);
        binaryWriter.Write(this.smallPreviewDataLength);
        binaryWriter.Write(buffer);
        binaryWriter.Write(this.smallPreviewData);
        // The 60-byte layer-settings block starts here, at layerDefsOffset.
        binaryWriter.Write(this.BottomLiftDistance);
        binaryWriter.Write(this.BottomLiftSpeed);
        binaryWriter.Write(this.LiftingDistance);
        binaryWriter.Write(this.LiftingSpeed);
        binaryWriter.Write(this.RetractSpeed);
        binaryWriter.Write(this.VolumeMl);
        binaryWriter.Write(this.WeightG);
        binaryWriter.Write(this.CostDollars);
        binaryWriter.Write(this.BottomLightOffDelay);
        binaryWriter.Write(this.LightOffDelay);
        binaryWriter.Write(this.BottomLayers);
        binaryWriter.Write(this.layerDefsPadding1);
        binaryWriter.Write(this.layerDefsPadding2);
        binaryWriter.Write(this.layerDefsPadding3);
        binaryWriter.Write(this.layerDefsPadding4);
        // The 76-byte table starts here, at layerTableOffset.
        binaryWriter.Write(this.tableFloat1);
        binaryWriter.Write(this.tableFloat2);
        binaryWriter.Write(this.tableFloat3);
        binaryWriter.Write(this.tableFloat4);
        binaryWriter.Write(this.tableFloat5);
        binaryWriter.Write(this.tableFloat6);
        binaryWriter.Write(this.tableFloat7);
        binaryWriter.Write(this.infoTextOffset);
        binaryWriter.Write(this.infoTextLength);
        binaryWriter.Write(this.tableInt1);
        binaryWriter.Write(this.tableInt2);
        binaryWriter.Write(this.AntiAliasLevel);
        binaryWriter.Write(this.tableInt3);
        binaryWriter.Write(this.tableFloat8);
        binaryWriter.Write(this.tableFloat9);
        binaryWriter.Write(this.tableUInt1);
        binaryWriter.Write(this.extendedTableOffset);
        binaryWriter.Write(this.tablePadding1);
        binaryWriter.Write(this.tablePadding2);
        // The info text follows the table directly, so its offset equals layerTableOffset + 76 as
        // computed in the constructor.
        binaryWriter.Write(this.infoTextBytes);
        // This check must agree with the constructor's: the constructor places the disclaimer and
        // the 464-byte extended table only for Version 4 or higher.
        if (this.Version >= 4)
        {
            // The disclaimer bytes are written with no length prefix. The layout assumes they take
            // exactly DisclaimerLength bytes.
            byte[] bytes = Encoding.UTF8.GetBytes(StringPool.GetString(313564294));
            binaryWriter.Write(bytes);

            // The extended table is 80 bytes of fields followed by the 384-byte Reserved array.
            binaryWriter.Write(this.BottomRetractSpeed);
            binaryWriter.Write(this.BottomRetractSpeed2);
            binaryWriter.Write(this.Padding1);
            binaryWriter.Write(this.Four1);
            binaryWriter.Write(this.Padding2);
            binaryWriter.Write(this.Four2);
            binaryWriter.Write(this.RestTimeAfterRetract2);
            binaryWriter.Write(this.RestTimeAfterLift);
            binaryWriter.Write(this.RestTimeBeforeLift);
            binaryWriter.Write(this.BottomRetractHeight2);
            binaryWriter.Write(this.OtherUnknown1);
            binaryWriter.Write(this.OtherUnknown2);
            binaryWriter.Write(this.OtherUnknown3);
            binaryWriter.Write(this.LastLayerIndex);
            binaryWriter.Write(this.Padding3);
            binaryWriter.Write(this.Padding4);
            binaryWriter.Write(this.Padding5);
            binaryWriter.Write(this.Padding6);
            binaryWriter.Write(this.DisclaimerAddress);
            binaryWriter.Write(this.DisclaimerLength);
            binaryWriter.Write(this.Reserved);
        }

        // Appends 36 zeroed bytes per layer directly to the stream at dataEndOffset. For example,
        // 200 layers add 7200 bytes.
        byte[] array = new byte[36 * this.NumberOfLayers];
        pngAndParamsFromPrintProfile.Write(array, 0, array.Length);
    }

    /// <summary>
    /// Despite the name, this method reads. It parses a file in the layout WriteHeader produces,
    /// seeking to each section by the absolute offsets from the header, so sections may appear in
    /// any order in the stream. Afterwards it adds the decoded large and small previews to the
    /// bitmap list and sets the slice geometry.
    /// </summary>
    protected override void WriteBody(Stream pngAndParamsFromPrintProfile)
    {
        // The reader is not disposed, so the stream stays open for later reads from dataEndOffset.
        BinaryReader binaryReader = new BinaryReader(pngAndParamsFromPrintProfile);
        this.HeaderOne = binaryReader.ReadInt32();
        this.Version = binaryReader.ReadInt32();
        this.BedXmm = binaryReader.ReadSingle();
        this.BedYmm = binaryReader.ReadSingle();
        this.BedZmm = binaryReader.ReadSingle();
        this.startFlag = binaryReader.ReadInt32();
        this.endFlag = binaryReader.ReadInt32();
        this.HeightTotal = binaryReader.ReadSingle();
        this.LayerHeightMilimeter = binaryReader.ReadSingle();
        this.ExposureTimeSeconds = binaryReader.ReadSingle();
        this.ExposureBottomTimeSeconds = binaryReader.ReadSingle();
        this.OffTimeSeconds = binaryReader.ReadSingle();
        this.BottomLayers = binaryReader.ReadInt32();
        this.ResolutionX = binaryReader.ReadInt32();
        this.ResolutionY = binaryReader.ReadInt32();
        // The stored offsets replace the ones computed by any constructor, and every later seek
        // uses them.
        this.largePreviewHeaderOffset = binaryReader.ReadInt32();
        this.dataEndOffset = binaryReader.ReadInt32();
        this.NumberOfLayers = binaryReader.ReadInt32();
        this.smallPreviewHeaderOffset = binaryReader.ReadInt32();
        this.PrintTimeSeconds = binaryReader.ReadInt32();
        this.ProjectType = binaryReader.ReadInt32();
        this.layerDefsOffset = binaryReader.ReadInt32();
        this.layerDefsSize = binaryReader.ReadInt32();
        this.AntiAliasingUnused = binaryReader.ReadInt32();
        this.LightPwm = binaryReader.ReadInt16();
        this.BottomLightPwm = binaryReader.ReadInt16();
        this.SetSeed(binaryReader.ReadUInt32());
        this.layerTableOffset = binaryReader.ReadInt32();
        this.layerTableSize = binaryReader.ReadInt32();
        // A block size of zero or less skips the block, so the lift values keep their defaults and
        // BottomLayers keeps the header value.
        if (this.layerDefsSize > 0)
        {
            pngAndParamsFromPrintProfile.Position = this.layerDefsOffset;
            this.BottomLiftDistance = binaryReader.ReadSingle();
            this.BottomLiftSpeed = binaryReader.ReadSingle();
            this.LiftingDistance = binaryReader.ReadSingle();
            this.LiftingSpeed = binaryReader.ReadSingle();
            this.RetractSpeed = binaryReader.ReadSingle();
            this.VolumeMl = binaryReader.ReadSingle();
            this.WeightG = binaryReader.ReadSingle();
            this.CostDollars = binaryReader.ReadSingle();
            this.BottomLightOffDelay = binaryReader.ReadSingle();
            this.LightOffDelay = binaryReader.ReadSingle();
            this.BottomLayers = binaryReader.ReadInt32();
            this.layerDefsPadding1 = binaryReader.ReadInt32();
            this.layerDefsPadding2 = binaryReader.ReadInt32();
            this.layerDefsPadding3 = binaryReader.ReadInt32();
            this.layerDefsPadding4 = binaryReader.ReadInt32();
        }

        // When the table is skipped, the info text and the extended table are not read either,
        // because both are found through offsets held in this table.
        if (this.layerTableSize > 0)
        {
            pngAndParamsFromPrintProfile.Position = this.layerTableOffset;
            this.tableFloat1 = binaryReader.ReadSingle();
            this.tableFloat2 = binaryReader.ReadSingle();
            this.tableFloat3 = binaryReader.ReadSingle();
            this.tableFloat4 = binaryReader.ReadSingle();
            this.tableFloat5 = binaryReader.ReadSingle();
            this.tableFloat6 = binaryReader.ReadSingle();
            this.tableFloat7 = binaryReader.ReadSingle();
            this.infoTextOffset = binaryReader.ReadInt32();
            this.infoTextLength = binaryReader.ReadInt32();
            this.tableInt1 = binaryReader.ReadInt32();
            this.tableInt2 = binaryReader.ReadInt32();
            this.AntiAliasLevel = binaryReader.ReadInt32();
            this.tableInt3 = binaryReader.ReadInt32();
            this.tableFloat8 = binaryReader.ReadSingle();
            this.tableFloat9 = binaryReader.ReadSingle();
            this.tableUInt1 = binaryReader.ReadUInt32();
            this.extendedTableOffset = binaryReader.ReadUInt32();
            // Consumes two bytes of the table's padding. The reads that follow all seek to
            // absolute offsets, so the position after this is not relied on.
            binaryReader.ReadBytes(2);
            // Bounds are checked before seeking, so a bad offset or length raises
            // InvalidDataException instead of reading past the end.
            if (this.infoTextLength > 0)
            {
                CheckSection(binaryReader.BaseStream, this.infoTextOffset, this.infoTextLength);
                binaryReader.BaseStream.Seek(this.infoTextOffset, SeekOrigin.Begin);
                this.infoTextBytes = binaryReader.ReadBytes(this.infoTextLength);
            }

            // The extended table is read only when the version is at least 4 and the offset is
            // nonzero. The 384 reserved bytes are not read, so Reserved keeps its current array.
            if (this.Version >= 4 && this.extendedTableOffset > 0U)
            {
                binaryReader.BaseStream.Seek(this.extendedTableOffset, SeekOrigin.Begin);
                this.BottomRetractSpeed = binaryReader.ReadSingle();
                this.BottomRetractSpeed2 = binaryReader.ReadSingle();
                this.Padding1 = binaryReader.ReadUInt32();
                this.Four1 = binaryReader.ReadSingle();
                this.Padding2 = binaryReader.ReadUInt32();
                this.Four2 = binaryReader.ReadSingle();
                this.RestTimeAfterRetract2 = binaryReader.ReadSingle();
                this.RestTimeAfterLift = binaryReader.ReadSingle();
                this.RestTimeBeforeLift = binaryReader.ReadSingle();
                this.BottomRetractHeight2 = binaryReader.ReadSingle();
                this.OtherUnknown1 = binaryReader.ReadSingle();
                this.OtherUnknown2 = binaryReader.ReadUInt32();
                this.OtherUnknown3 = binaryReader.ReadUInt32();
                this.LastLayerIndex = binaryReader.ReadUInt32();
                this.Padding3 = binaryReader.ReadUInt32();
                this.Padding4 = binaryReader.ReadUInt32();
                this.Padding5 = binaryReader.ReadUInt32();
                this.Padding6 = binaryReader.ReadUInt32();
                this.DisclaimerAddress = binaryReader.ReadUInt32();
                this.DisclaimerLength = binaryReader.ReadUInt32();
            }
        }

        // Always seeks to the large preview header, whatever was read before, because its offset
        // comes from the fixed header.
        binaryReader.BaseStream.Seek(this.largePreviewHeaderOffset, SeekOrigin.Begin);
        this.largePreviewWidth = binaryReader.ReadInt32();
        this.largePreviewHeight = binaryReader.ReadInt32();
        this.largePreviewDataOffset = binaryReader.ReadInt32();
        this.largePreviewDataLength = binaryReader.ReadInt32();
        // Skips the 16 zero bytes that complete the 32-byte preview header.
        binaryReader.ReadBytes(16);
        // Size and bounds are both checked before the data is read or decoded.
        CheckPreviewSize(this.largePreviewWidth, this.largePreviewHeight);
        CheckSection(binaryReader.BaseStream, this.largePreviewDataOffset, this.largePreviewDataLength);
        binaryReader.BaseStream.Seek(this.largePreviewDataOffset, SeekOrigin.Begin);
        this.largePreviewData = binaryReader.ReadBytes(this.largePreviewDataLength);
        binaryReader.BaseStream.Seek(this.smallPreviewHeaderOffset, SeekOrigin.Begin);
        this.smallPreviewWidth = binaryReader.ReadInt32();
        this.smallPreviewHeight = binaryReader.ReadInt32();
        this.smallPreviewDataOffset = binaryReader.ReadInt32();
        this.smallPreviewDataLength = binaryReader.ReadInt32();
        binaryReader.ReadBytes(16);
        CheckPreviewSize(this.smallPreviewWidth, this.smallPreviewHeight);
        CheckSection(binaryReader.BaseStream, this.smallPreviewDataOffset, this.smallPreviewDataLength);
        binaryReader.BaseStream.Seek(this.smallPreviewDataOffset, SeekOrigin.Begin);
        this.smallPreviewData = binaryReader.ReadBytes(this.smallPreviewDataLength);
        // The large bitmap is added first and the small one second, so the order in the bitmap
        // list follows that sequence.
        SKBitmap item = SkiaHelpers.CreateBitmapFromBytes(PixelRunCodec.ExpandRgb555RunsSwapped(this.largePreviewWidth, this.largePreviewHeight, this.largePreviewData), this.largePreviewWidth, this.largePreviewHeight, SKColorType.Bgra8888);
        this.GetBitmaps().Add(item);
        SKBitmap item2 = SkiaHelpers.CreateBitmapFromBytes(PixelRunCodec.ExpandRgb555RunsSwapped(this.smallPreviewWidth, this.smallPreviewHeight, this.smallPreviewData), this.smallPreviewWidth, this.smallPreviewHeight, SKColorType.Bgra8888);
        this.GetBitmaps().Add(item2);
        // Leaves the stream at the end of the header sections, where the per-layer block begins.
        pngAndParamsFromPrintProfile.Position = this.dataEndOffset;
        this.SetSliceGeometry(this.BedXmm, this.BedYmm, this.ResolutionX, this.ResolutionY, this.NumberOfLayers);
    }

    /// <summary>
    /// Throws InvalidDataException unless the range [offset, offset + length) lies within the
    /// stream.
    /// </summary>
    private static void CheckSection(Stream stream, long offset, long length)
    {
        // Comparing offset with Length − length avoids computing offset + length. For a 1000-byte
        // stream, offset 990 with length 20 fails because 990 > 980, and offset 980 with length 20
        // passes.
        if (offset < 0 || length < 0 || offset > stream.Length - length)
        {
            throw new InvalidDataException();
        }
    }

    /// <summary>
    /// Rejects preview sizes whose 4-bytes-per-pixel buffer would be too large.
    /// </summary>
    private static void CheckPreviewSize(int width, int height)
    {
        // The product is computed in long so that it cannot wrap. For example, 50000 × 50000 × 4
        // is 10,000,000,000, above 0x7FFFFFC7, so it throws, while 400 × 300 × 4 is 480,000, which
        // passes.
        if (width < 0 || height < 0 || (long)width * height * 4 > 0x7FFFFFC7)
        {
            throw new InvalidDataException();
        }
    }

    /// <summary>
    /// Builds one record per layer index from the uniform layer height rather than from the layers
    /// loaded by LoadSlices, writes it, and appends it to Slices.
    /// </summary>
    protected override void WriteLayer(Stream stream, int layerIndex)
    {
        // Z is the middle of the layer. With a height of 0.05, index 2 gives 0.025 + 0.1 = 0.125.
        // The two exposure arguments are zero.
        PartDataRecord record = new PartDataRecord(layerIndex, (0.5f * this.LayerHeightMilimeter) + (layerIndex * this.LayerHeightMilimeter), this.LayerHeightMilimeter, 0f, 0f);
        record.WriteTo(stream, this);
        // A zero seed, which is possible only in a file that was read, skips masking.
        if (this.Seed() > 0U)
        {
            // The mask depends on both the seed and the layer index, so the same data is masked
            // differently on each layer. It is applied after WriteTo, and the masked data is what
            // the record in Slices carries.
            record.SetSliceData(ByteMasker.ApplyMask(this.Seed(), (uint)layerIndex, record.GetSliceData()));
        }

        // Slices grows by one on every call, whether or not the data was masked.
        this.Slices.Add(record);
    }
}
