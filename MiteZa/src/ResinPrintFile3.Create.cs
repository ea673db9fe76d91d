using System;
using MiteZa.fsettings;
using SkiaSharp;

/// <summary>
/// Constructors of the Anycubic PWS file ("ANYCUBIC" version 1; header, layer table and layers are
/// in ResinPrintFile3.cs) and the values its layer class, ImageLayer, reads from it.
/// </summary>
internal sealed partial class ResinPrintFile3
{
    /// <summary>
    /// File mark section: the 12-byte mark, version, area count and four address/padding pairs
    /// less the last padding, 48 bytes; the header section follows it.
    /// </summary>
    private const uint HeaderSectionOffset = 48u;

    /// <summary>
    /// Length of the header section after its mark and length: 20 four-byte values.
    /// </summary>
    private const uint HeaderSectionLength = 80u;

    private const int PreviewWidth = 224;

    private const int PreviewHeight = 168;

    /// <summary>
    /// Used when opening an existing file; WriteBody reads the header.
    /// </summary>
    public ResinPrintFile3(string fileName)
        : base(fileName)
    {
        SetIsPrepared(false);
    }

    /// <summary>
    /// Fills the header from the machine and profile for writing. Times are stored in seconds and
    /// speeds in mm/s, the units of the format (the profile has milliseconds and mm/min).
    /// </summary>
    public ResinPrintFile3(string fileName, Machine machine, PrintProfile profile, SKBitmap preview, int layerCount, float volumeMm3)
        : base(machine, profile, fileName)
    {
        SetIsPrepared(false);
        SetFilePath(fileName, machine.SliceFormatId.GetAttribute<UiOptionAttribute>().Description);
        magic = "ANYCUBIC\0\0\0\0".ToCharArray();
        Version = 1u;
        areaCount = 4u;
        headerOffset = HeaderSectionOffset;
        previewOffset = HeaderSectionOffset + 12u + 4u + HeaderSectionLength;
        headerMark = "HEADER\0\0\0\0\0\0".ToCharArray();
        headerLength = HeaderSectionLength;
        // Pixel size in micrometres, for example 68.04 mm over 1440 pixels gives 47.25.
        XyPixelSize = machine.SizeX / machine.PixelsX * 1000f;
        ZThickness = profile.GetLayerThicknessMm();
        ExposureTime = profile.ExposureTime / 1000f;
        OffTime = profile.ExposureOffTimeBetweenLayers / 1000f;
        BottomExposureTime = profile.ExposureTimeBottom / 1000f;
        BottomLayerCount = profile.ExposureNrOfBottomLayers;
        ZUpHeight = profile.ZLiftDistance;
        ZUpSpeed = profile.ZLiftSpeed / 60f;
        ZDownSpeed = profile.ZLiftSpeedRetract / 60f;
        // Millilitres, then grams and price from the profile's density and cost per litre.
        Volume = volumeMm3 / 1000f;
        Weight = profile.Density * Volume;
        Price = profile.Cost / 1000f * Volume;
        AntiAliasingLevel = PrintProfile.GetSampleCount(profile.AntiAliasing);
        ResolutionX = machine.PixelsX;
        ResolutionY = machine.PixelsY;
        ResinType = 0;
        IndividualLayerParameters = false;
        // Print time in seconds and transition layer count; the third value is padding.
        headerExtra1 = (uint)profile.CalculatePrintSeconds(machine, layerCount);
        headerExtra2 = (uint)profile.TransitionLayers;
        headerExtra3 = 0u;
        previewMark = "PREVIEW\0\0\0\0\0".ToCharArray();
        previewWidth = PreviewWidth;
        previewSeparator = "x\0\0\0".ToCharArray();
        previewHeight = PreviewHeight;
        // Unflagged little-endian 16-bit pixels, the form WriteBody expands.
        using (SKBitmap bitmap = SkiaHelpers.ResizeBitmap(preview, PreviewWidth, PreviewHeight))
        {
            previewData = PixelRunCodec.EncodeRgb555Runs(SkiaHelpers.GetPixelBytes(bitmap, false), false, false);
        }
        // Width, separator and height precede the pixels inside the section.
        previewLength = (uint)previewData.Length + 12u;
        layerDefinitionMark = "LAYERDEF\0\0\0\0".ToCharArray();
        LayersCount = (uint)layerCount;
        // The layer count and one 32-byte entry per layer.
        layerDefinitionLength = 4u + 32u * LayersCount;
    }

    /// <summary>
    /// Number of grey levels ImageLayer splits each layer into (1 for none).
    /// </summary>
    public int AntiAliasLevel => AntiAliasingLevel;

    /// <summary>
    /// Address of the layer definition section; ImageLayer writes its table entry relative to it.
    /// </summary>
    public uint LayerTableOffset => layerDefinitionOffset;

    /// <summary>
    /// Lift speed written into each layer's table entry.
    /// </summary>
    public float LiftSpeed => ZUpSpeed;

    /// <summary>
    /// The value ImageLayer writes into the first float of a layer's table entry, the slot that
    /// LoadSlices fills with ZUpHeight: the lift height of the layer.
    /// </summary>
    public float LightOffTime => ZUpHeight;

    /// <summary>
    /// Layer height written into each layer's table entry.
    /// </summary>
    public float LayerHeight => ZThickness;
}
