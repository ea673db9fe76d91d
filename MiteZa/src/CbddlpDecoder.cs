using System;
using System.Globalization;
using MiteZa.fsettings;
using SkiaSharp;

/// <summary>
/// Constructors of the GOO/PRZ print file (BinSTL.cs holds the header, layer and trailer code).
/// The header fields there are named after other uses; in file order they are the GOO header:
/// version "V3.0", 8-byte magic tag, software name/version, creation time, printer name, printer
/// type and profile name, anti-alias/grey/blur levels, two RGB565 previews (116x116 and 290x290),
/// layer count, resolution, mirror flags, platform size, layer height, exposure and rest times,
/// bottom layers, lift/retract distances and speeds, PWM, print time, volume/weight/price, the
/// offset of the first layer, grey-scale flag and transition layers.
/// </summary>
internal sealed partial class CbddlpDecoder
{
    /// <summary>
    /// The header length, which is where the first layer starts: 188 bytes of strings and tags,
    /// 6 bytes of levels, the two previews with their line endings (26914 + 168202), then 167
    /// bytes of numbers.
    /// </summary>
    private const uint LayerContentOffset = 188u + 6u + 26914u + 168202u + 167u;

    /// <summary>
    /// Used when opening an existing file; the header is read by WriteBody.
    /// </summary>
    public CbddlpDecoder(string fileName)
        : base(fileName)
    {
        SetIsPrepared(false);
    }

    /// <summary>
    /// Fills the header from the machine and the profile for writing. Profile times are in
    /// milliseconds and are stored in seconds.
    /// </summary>
    public CbddlpDecoder(string fileName, Machine machine, PrintProfile profile, SKBitmap preview, int layerCount, float volumeMm3)
        : base(machine, profile, fileName)
    {
        SetIsPrepared(false);
        SetFilePath(fileName, machine.SliceFormatId.GetAttribute<UiOptionAttribute>().Description);
        magic = TextUtils.PadToBytes("V3.0", 4, 0);
        version = new byte[] { 0x07, 0x00, 0x00, 0x00, 0x44, 0x4C, 0x50, 0x00 };
        headerBlock1 = TextUtils.PadToBytes(System.Windows.Forms.Application.ProductName ?? string.Empty, 32, 0);
        headerBlock2 = TextUtils.PadToBytes(System.Windows.Forms.Application.ProductVersion ?? string.Empty, 24, 0);
        headerBlock3 = TextUtils.PadToBytes(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), 24, 0);
        headerBlock4 = TextUtils.PadToBytes(machine.Name ?? string.Empty, 32, 0);
        headerBlock5 = TextUtils.PadToBytes("MSLA", 32, 0);
        headerBlock6 = TextUtils.PadToBytes(profile.PName ?? string.Empty, 32, 0);
        // Anti-alias level, grey level and blur level.
        ThumbnailWidth = (ushort)PrintProfile.GetSampleCount(profile.AntiAliasing);
        ThumbnailHeight = 1;
        ThumbnailDepth = 0;
        smallThumbnail = EncodePreview(preview, 116);
        smallThumbnailEnd = NewLineBytes();
        largeThumbnail = EncodePreview(preview, 290);
        largeThumbnailEnd = NewLineBytes();
        GeometryValue = layerCount;
        // Resolution X and Y (CompressedLayer reads the image size from these two).
        BottomLayerCount = (ushort)machine.PixelsX;
        LayerSettleTime = (ushort)machine.PixelsY;
        // Mirror X and Y.
        ResinType = 0;
        ProjectorType = 0;
        // Platform size X, Y, Z and layer height.
        GeometryA = machine.SizeX;
        GeometryB = machine.SizeY;
        BottomLiftHeight = machine.SizeZ;
        LayerHeight = profile.GetLayerThicknessMm();
        // Exposure time; the per-layer values are used, not one static time.
        LiftSpeed = profile.ExposureTime / 1000f;
        Antialiasing = 0;
        // Light-off time, bottom rest before lift / after lift / after retract, then the same for
        // normal layers.
        RetractHeight = profile.ExposureOffTimeBetweenLayers / 1000f;
        RetractSpeed = profile.RestTimeBeforeLiftBottom / 1000f;
        BottomLiftSpeed = profile.RestTimeAfterLiftBottom / 1000f;
        BottomRetractSpeed = profile.ExposureOffTimeBetweenLayersBottom / 1000f;
        BottomLightPwm = profile.RestTimeBeforeLift / 1000f;
        LightPwm = profile.RestTimeAfterLift / 1000f;
        BottomLightOffDelay = profile.ExposureOffTimeBetweenLayers / 1000f;
        // Bottom exposure time and bottom layer count.
        LightOffDelay = profile.ExposureTimeBottom / 1000f;
        PrintTime = (uint)profile.ExposureNrOfBottomLayers;
        // Lift and retract, bottom then normal, in the same pairing CompressedLayer uses per layer:
        // first lift, first retract (fast), then the second stages.
        ExtraFloat1 = profile.ZLiftDistanceBottom;
        ExtraFloat2 = profile.ZLiftSpeedBottom;
        MachineX = profile.ZLiftDistance;
        MachineY = profile.ZLiftSpeed;
        MachineZ = profile.ZLiftDistanceRetractFastBottom;
        ShiftX = profile.ZLiftSpeedRetractFastBottom;
        ShiftY = profile.ZLiftDistanceRetractFast;
        ScalingX = profile.ZLiftSpeedRetractFast;
        ExtraFloat3 = profile.ZLiftDistanceFastBottom;
        ExtraFloat4 = profile.ZLiftSpeedFastBottom;
        ExtraFloat5 = profile.ZLiftDistanceFast;
        ExtraFloat6 = profile.ZLiftSpeedFast;
        ExtraFloat7 = profile.ZLiftDistanceRetractSlowBottom;
        ExtraFloat8 = profile.ZLiftSpeedRetractBottom;
        ExtraFloat9 = profile.ZLiftDistanceRetractSlow;
        ExtraFloat10 = profile.ZLiftSpeedRetract;
        // Bottom and normal light PWM, then the per-layer-settings flag.
        ExtraShort1 = 255;
        ExtraShort2 = 255;
        ExtraByte1 = 1;
        ExtraUInt1 = (uint)profile.CalculatePrintSeconds(machine, layerCount);
        // Volume in ml, weight and price; the price unit is left empty.
        ExtraFloat11 = volumeMm3 / 1000f;
        ExtraFloat12 = profile.Density * ExtraFloat11;
        ExtraFloat13 = profile.Cost / 1000f * ExtraFloat11;
        ExtraBytes = new byte[8];
        ExtraUInt2 = LayerContentOffset;
        ExtraByte2 = (byte)(ThumbnailWidth > 1 ? 1 : 0);
        ExtraShort3 = (ushort)profile.TransitionLayers;
        // The file ends with a zero pad and the magic tag again.
        Trailer = new byte[] { 0x00, 0x00, 0x00, 0x07, 0x00, 0x00, 0x00, 0x44, 0x4C, 0x50, 0x00 };
    }

    /// <summary>
    /// Square preview of the given side as big-endian 16-bit pixels, the form WriteBody expands.
    /// </summary>
    private static byte[] EncodePreview(SKBitmap preview, int side)
    {
        using SKBitmap bitmap = SkiaHelpers.ResizeBitmap(preview, side, side);
        return PixelRunCodec.PackRgb555(SkiaHelpers.GetPixelBytes(bitmap, false));
    }
}
