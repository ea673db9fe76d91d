/// <summary>
/// Builds a big-endian binary print file for a resin printer: a fixed header of machine and
/// exposure settings, a run-encoded preview image and a slice count, followed by per-slice RLE
/// bitmaps. The second constructor fills the header properties from a machine and print profile and
/// encodes the preview once, so WriteHeader can then emit them in a fixed order. WriteBody reads
/// the same header back in that same order, rebuilds the preview as a Bgra8888 bitmap and sets up
/// slice geometry from the stored count. WriteLayer builds one RleBitmap per slice index, and slice
/// 0 also records the slice size and the physical image size.
/// </summary>
internal sealed class ResinSliceFile : FileExporter
{
    private double xyResolution;

    private double layerThickness;

    private double exposureTime;

    private double exposureOffTimeBetweenLayers;

    private double exposureTimeBottom;

    private uint nrOfBottomLayers;

    private double zLiftDistance;

    private double zLiftSpeed;

    private double zLiftRetract;

    private double volume;

    private uint sliceCount;

    /// <summary>
    /// Holds the run-encoded RGB555 preview: either made by the second constructor or read by
    /// WriteBody, and written unchanged by WriteHeader.
    /// </summary>
    private byte[] previewData;

    [System.ComponentModel.ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("version", null, null)]
    public int Version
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

    [System.ComponentModel.ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("unknown", null, null)]
    public short UnknownValue
    {
        get
        {
            return unknownValue;
        }
        set
        {
            unknownValue = value;
        }
    }

    [System.ComponentModel.ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("xyResolution", null, null)]
    public double XyResolution
    {
        get
        {
            return xyResolution;
        }
        set
        {
            xyResolution = value;
        }
    }

    [System.ComponentModel.ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("layerThickness", null, null)]
    public double LayerThickness
    {
        get
        {
            return layerThickness;
        }
        set
        {
            layerThickness = value;
        }
    }

    [LocalizedCategory("Exposure")]
    [LocalizedDescription("ExposureTime", null, null)]
    public double ExposureTime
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
    [LocalizedDescription("OffTimeBetweenLayers", null, null)]
    public double ExposureOffTimeBetweenLayers
    {
        get
        {
            return exposureOffTimeBetweenLayers;
        }
        set
        {
            exposureOffTimeBetweenLayers = value;
        }
    }

    [LocalizedCategory("Exposure")]
    [LocalizedDescription("ExposureTimeBottom", null, null)]
    public double ExposureTimeBottom
    {
        get
        {
            return exposureTimeBottom;
        }
        set
        {
            exposureTimeBottom = value;
        }
    }

    [LocalizedCategory("Exposure")]
    [LocalizedDescription("NrOfBottomLayers", null, null)]
    public uint NrOfBottomLayers
    {
        get
        {
            return nrOfBottomLayers;
        }
        set
        {
            nrOfBottomLayers = value;
        }
    }

    [LocalizedCategory("Movement")]
    [LocalizedDescription("ZLiftDistance", null, null)]
    public double ZLiftDistance
    {
        get
        {
            return zLiftDistance;
        }
        set
        {
            zLiftDistance = value;
        }
    }

    [LocalizedCategory("Movement")]
    [LocalizedDescription("ZLiftSpeed", null, null)]
    public double ZLiftSpeed
    {
        get
        {
            return zLiftSpeed;
        }
        set
        {
            zLiftSpeed = value;
        }
    }

    [LocalizedCategory("Movement")]
    [LocalizedDescription("ZLiftRetract", null, null)]
    public double ZLiftRetract
    {
        get
        {
            return zLiftRetract;
        }
        set
        {
            zLiftRetract = value;
        }
    }

    [System.ComponentModel.ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("Volume", null, null)]
    public double Volume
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

    [System.ComponentModel.ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("slice_count", null, null)]
    public uint SliceCount2
    {
        get
        {
            return sliceCount;
        }
        set
        {
            sliceCount = value;
        }
    }

    /// <summary>
    /// These defaults go into the header unless WriteBody overwrites them; previewWidth and
    /// previewHeight also set the resize target for the preview in the second constructor.
    /// </summary>
    private int version = 2;

    private short unknownValue = 49;

    private uint previewWidth = 224u;

    private uint previewReserved1 = 42u;

    private uint previewHeight = 168u;

    private uint previewReserved2 = 10u;

    /// <summary>
    /// Opens an existing file by path only; every header field keeps its default until WriteBody
    /// reads it.
    /// </summary>
    public ResinSliceFile(string a) : base(a)
    {
        SetIsPrepared(false);
    }

    /// <summary>
    /// Copies profile and machine values into the header properties, dividing several of them by
    /// 1000, then shrinks and encodes the preview. numSlices is stored unchecked as a uint, so a
    /// negative count wraps to a large value.
    /// </summary>
    public ResinSliceFile(string inputFilename, MiteZa.fsettings.Machine printerSettings, MiteZa.fsettings.PrintProfile profile, SkiaSharp.SKBitmap previewBitmap, int numSlices, float triggleSizeX) : base(printerSettings, profile, inputFilename)
    {
        SetIsPrepared(false);
        SetFilePath(inputFilename, StringPool.GetString(313563636));
        XyResolution = MachineHelpers.GetPixelPitch(printerSettings).VectorX;
        // Uses float division, so the thickness goes through float precision before it is stored
        // as a double.
        LayerThickness = profile.LayerThickness / 1000f;
        ExposureTime = profile.ExposureTime / 1000.0;
        ExposureOffTimeBetweenLayers = profile.ExposureOffTimeBetweenLayers / 1000.0;
        ExposureTimeBottom = profile.ExposureTimeBottom / 1000.0;
        NrOfBottomLayers = (uint)profile.ExposureNrOfBottomLayers;
        ZLiftDistance = profile.ZLiftDistance;
        ZLiftSpeed = profile.ZLiftSpeed;
        ZLiftRetract = profile.ZLiftSpeedRetract;
        Volume = PrintSession.Geometry.Volume / 1000f;
        // The resized bitmap is only needed to get its pixel bytes, so it is disposed right after
        // encoding.
        SkiaSharp.SKBitmap bitmap = SkiaHelpers.ResizeBitmap(previewBitmap, (int)previewWidth, (int)previewHeight);
        previewData = PixelRunCodec.EncodeRgb555Runs(SkiaHelpers.GetPixelBytes(bitmap, false), false, false);
        bitmap.Dispose();
        SliceCount2 = (uint)numSlices;
    }

    /// <summary>
    /// Passing Slices.Count as each new bitmap's index keeps indices going on from any slices
    /// already in the list, for example 3, 4, 5 when three are already loaded.
    /// </summary>
    public override void LoadSlices(System.Collections.Generic.List<Layer> avvi)
    {
        foreach (Layer item in avvi)
        {
            RleBitmap rleBitmap = new RleBitmap(Slices.Count, item.ZMm, item.TMm);
            rleBitmap.AssignParts(item.GetParts());
            Slices.Add(rleBitmap);
        }
    }

    /// <summary>
    /// The field order here must match the read order in WriteBody byte for byte, because neither
    /// side stores any field tags or lengths.
    /// </summary>
    protected override void WriteHeader(System.IO.Stream a)
    {
        System.IO.BinaryWriter binaryWriter = new System.IO.BinaryWriter(a);
        BinaryExtensions.WriteInt32BigEndian(binaryWriter, Version);
        BinaryExtensions.WriteInt16BigEndian(binaryWriter, UnknownValue);
        BinaryExtensions.WriteDoubleBigEndian(binaryWriter, XyResolution);
        BinaryExtensions.WriteDoubleBigEndian(binaryWriter, LayerThickness);
        BinaryExtensions.WriteDoubleBigEndian(binaryWriter, ExposureTime);
        BinaryExtensions.WriteDoubleBigEndian(binaryWriter, ExposureOffTimeBetweenLayers);
        BinaryExtensions.WriteDoubleBigEndian(binaryWriter, ExposureTimeBottom);
        // Written as a 4-byte unsigned value; WriteBody reads the same 4 bytes as Int32 and casts
        // back, so the bit pattern round-trips.
        BinaryExtensions.WriteUInt32BigEndian(binaryWriter, NrOfBottomLayers);
        BinaryExtensions.WriteDoubleBigEndian(binaryWriter, ZLiftDistance);
        BinaryExtensions.WriteDoubleBigEndian(binaryWriter, ZLiftSpeed);
        BinaryExtensions.WriteDoubleBigEndian(binaryWriter, ZLiftRetract);
        BinaryExtensions.WriteDoubleBigEndian(binaryWriter, Volume);
        BinaryExtensions.WriteUInt32BigEndian(binaryWriter, previewWidth);
        BinaryExtensions.WriteUInt32BigEndian(binaryWriter, previewReserved1);
        BinaryExtensions.WriteUInt32BigEndian(binaryWriter, previewHeight);
        BinaryExtensions.WriteUInt32BigEndian(binaryWriter, previewReserved2);
        // The encoded preview has no length prefix in front of it; the reader works out its size
        // from the width and height.
        binaryWriter.Write(previewData);
        // The slice count comes last in the header, straight after the preview bytes.
        BinaryExtensions.WriteUInt32BigEndian(binaryWriter, SliceCount2);
    }

    /// <summary>
    /// Despite the override name, this reads the header from the stream, in the same order
    /// WriteHeader writes it.
    /// </summary>
    protected override void WriteBody(System.IO.Stream a)
    {
        System.IO.BinaryReader binaryReader = new System.IO.BinaryReader(a);
        Version = BinaryExtensions.ReadInt32BigEndian(binaryReader);
        UnknownValue = BinaryExtensions.ReadInt16BigEndian(binaryReader);
        XyResolution = BinaryExtensions.ReadDoubleBigEndian(binaryReader);
        LayerThickness = BinaryExtensions.ReadDoubleBigEndian(binaryReader);
        ExposureTime = BinaryExtensions.ReadDoubleBigEndian(binaryReader);
        ExposureOffTimeBetweenLayers = BinaryExtensions.ReadDoubleBigEndian(binaryReader);
        ExposureTimeBottom = BinaryExtensions.ReadDoubleBigEndian(binaryReader);
        NrOfBottomLayers = (uint)BinaryExtensions.ReadInt32BigEndian(binaryReader);
        ZLiftDistance = BinaryExtensions.ReadDoubleBigEndian(binaryReader);
        ZLiftSpeed = BinaryExtensions.ReadDoubleBigEndian(binaryReader);
        ZLiftRetract = BinaryExtensions.ReadDoubleBigEndian(binaryReader);
        Volume = BinaryExtensions.ReadDoubleBigEndian(binaryReader);
        previewWidth = (uint)BinaryExtensions.ReadInt32BigEndian(binaryReader);
        previewReserved1 = (uint)BinaryExtensions.ReadInt32BigEndian(binaryReader);
        previewHeight = (uint)BinaryExtensions.ReadInt32BigEndian(binaryReader);
        previewReserved2 = (uint)BinaryExtensions.ReadInt32BigEndian(binaryReader);
        // Requires width times height times 4 to fit in an int, so the pixel byte counts below
        // cannot overflow. For 224 by 168 that is 150528 bytes, which passes.
        if (previewWidth > int.MaxValue || previewHeight > int.MaxValue || (long)previewWidth * previewHeight * 4 > int.MaxValue)
        {
            throw new System.IO.InvalidDataException("Invalid preview size.");
        }
        // Reads two bytes per pixel: 224 times 168 is 37632 pixels, so 75264 bytes. The uint
        // product cannot wrap here because the check above bounds it.
        int count = (int)(previewWidth * previewHeight) * 2;
        previewData = binaryReader.ReadBytes(count);
        // Expands the RGB555 runs to full pixels and wraps them as a Bgra8888 bitmap, which
        // becomes the file's preview bitmap.
        SkiaSharp.SKBitmap item = SkiaHelpers.CreateBitmapFromBytes(PixelRunCodec.ExpandRgb555Runs((int)previewWidth, (int)previewHeight, previewData), (int)previewWidth, (int)previewHeight, new SkiaSharp.SKColorType?(SkiaSharp.SKColorType.Bgra8888));
        GetBitmaps().Add(item);
        SliceCount2 = BinaryExtensions.ReadUInt32BigEndian(binaryReader);
        // Only the slice count comes from the file; the other four arguments are always 100.
        SetSliceGeometry(100f, 100f, 100, 100, (int)SliceCount2);
    }

    /// <summary>
    /// Rebuilds slice sliceIndex from LayerThickness alone and appends it to Slices, so calls are
    /// expected in increasing index order.
    /// </summary>
    protected override void WriteLayer(System.IO.Stream a, int sliceIndex)
    {
        // Puts Z at the middle of the layer: with thickness 0.05 and index 2, Z is 0.025 plus 0.1,
        // giving 0.125.
        RleBitmap rleBitmap = new RleBitmap(sliceIndex, (float)(0.5 * LayerThickness + sliceIndex * LayerThickness), (float)LayerThickness);
        rleBitmap.WriteTo(a, this);
        // Only the first slice sets the sizes, so all slices are taken to share its pixel
        // dimensions. A 1440-pixel width at an XyResolution of 0.05 gives an image width of 72.
        if (sliceIndex == 0)
        {
            SetSliceSize(new IntRange((int)rleBitmap.Width, (int)rleBitmap.Height));
            SetImageSize(new Vector2(rleBitmap.Width * (float)XyResolution, rleBitmap.Height * (float)XyResolution));
        }
        Slices.Add(rleBitmap);
    }
}
