internal sealed partial class ResinPrintFile3 : FileExporter
{
    /// <summary>
    /// Fixed 12-character tag. It and the other char[] marks are read with ReadChars and written
    /// back with BinaryWriter's encoding, one byte per character for ASCII.
    /// </summary>
    public char[] magic;
    private uint version;
    /// <summary>
    /// The offsets and reserved words are kept as read and written back unchanged. The exceptions
    /// are layerDefinitionOffset and layerImageOffset, which WriteHeader recomputes.
    /// </summary>
    public uint areaCount;
    public uint headerOffset;
    public uint headerReserved;
    public uint previewOffset;
    public uint previewReserved;
    public uint layerDefinitionOffset;
    public uint layerDefinitionReserved;
    public uint layerImageOffset;
    public char[] headerMark;
    public uint headerLength;
    private float xyPixelSize;
    private float zThickness;
    private float exposureTime;
    private float offTime;
    private float bottomExposureTime;
    private float bottomLayerCount;
    private float zUpHeight;
    private float zUpSpeed;
    private float zDownSpeed;
    private float volume;
    private int antiAliasingLevel;
    private int resolutionX;
    private int resolutionY;
    private float weight;
    private float price;
    private int resinType;
    private bool individualLayerParameters;
    /// <summary>
    /// Not interpreted here; copied from the read header into the written one.
    /// </summary>
    public uint headerExtra1;
    public uint headerExtra2;
    public uint headerExtra3;
    public char[] previewMark;
    public uint previewLength;
    public int previewWidth;
    public char[] previewSeparator;
    public int previewHeight;
    /// <summary>
    /// Preview bytes sized in WriteBody at two per pixel of previewWidth × previewHeight; their
    /// length sets layerDefinitionOffset on write.
    /// </summary>
    public byte[] previewData;
    public char[] layerDefinitionMark;
    public uint layerDefinitionLength;
    private uint layersCount;

    /// <summary>
    /// Properties marked ReadOnly(true) show as read-only in a property grid; the Exposure and
    /// Movement properties have no such mark and stay editable.
    /// </summary>
    [System.ComponentModel.ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDisplayName("Version")]
    public uint Version {
        get {
            return version;
        }
        set {
            version = value;
        }
    }

    [System.ComponentModel.ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDisplayName("xyPixel")]
    public float XyPixelSize {
        get {
            return xyPixelSize;
        }
        set {
            xyPixelSize = value;
        }
    }

    [System.ComponentModel.ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDisplayName("ZThickness")]
    public float ZThickness {
        get {
            return zThickness;
        }
        set {
            zThickness = value;
        }
    }

    [LocalizedCategory("Exposure")]
    [LocalizedDisplayName("ExposureTime")]
    public float ExposureTime {
        get {
            return exposureTime;
        }
        set {
            exposureTime = value;
        }
    }

    [LocalizedCategory("Exposure")]
    [LocalizedDisplayName("OffTime")]
    public float OffTime {
        get {
            return offTime;
        }
        set {
            offTime = value;
        }
    }

    [LocalizedCategory("Exposure")]
    [LocalizedDisplayName("BottomExposureTime")]
    public float BottomExposureTime {
        get {
            return bottomExposureTime;
        }
        set {
            bottomExposureTime = value;
        }
    }

    [LocalizedCategory("Exposure")]
    [LocalizedDisplayName("BottomLayers")]
    public float BottomLayerCount {
        get {
            return bottomLayerCount;
        }
        set {
            bottomLayerCount = value;
        }
    }

    [LocalizedCategory("Movement")]
    [LocalizedDisplayName("ZUpHeight")]
    public float ZUpHeight {
        get {
            return zUpHeight;
        }
        set {
            zUpHeight = value;
        }
    }

    [LocalizedCategory("Movement")]
    [LocalizedDisplayName("ZUpSpeed")]
    public float ZUpSpeed {
        get {
            return zUpSpeed;
        }
        set {
            zUpSpeed = value;
        }
    }

    [LocalizedCategory("Movement")]
    [LocalizedDisplayName("ZDownSpeed")]
    public float ZDownSpeed {
        get {
            return zDownSpeed;
        }
        set {
            zDownSpeed = value;
        }
    }

    [System.ComponentModel.ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDisplayName("Volume")]
    public float Volume {
        get {
            return volume;
        }
        set {
            volume = value;
        }
    }

    [System.ComponentModel.ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDisplayName("antiAliasingLevel")]
    public int AntiAliasingLevel {
        get {
            return antiAliasingLevel;
        }
        set {
            antiAliasingLevel = value;
        }
    }

    [System.ComponentModel.ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDisplayName("ResX")]
    public int ResolutionX {
        get {
            return resolutionX;
        }
        set {
            resolutionX = value;
        }
    }

    [System.ComponentModel.ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDisplayName("ResY")]
    public int ResolutionY {
        get {
            return resolutionY;
        }
        set {
            resolutionY = value;
        }
    }

    [System.ComponentModel.ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDisplayName("Weighyt")]
    public float Weight {
        get {
            return weight;
        }
        set {
            weight = value;
        }
    }

    [System.ComponentModel.ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDisplayName("Price")]
    public float Price {
        get {
            return price;
        }
        set {
            price = value;
        }
    }

    [System.ComponentModel.ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDisplayName("ResinType")]
    public int ResinType {
        get {
            return resinType;
        }
        set {
            resinType = value;
        }
    }

    [System.ComponentModel.ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDisplayName("IndividualLayerParameters")]
    public bool IndividualLayerParameters {
        get {
            return individualLayerParameters;
        }
        set {
            individualLayerParameters = value;
        }
    }

    [System.ComponentModel.ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDisplayName("LayersCount")]
    public uint LayersCount {
        get {
            return layersCount;
        }
        set {
            layersCount = value;
        }
    }

    public override void LoadSlices(System.Collections.Generic.List<Layer> layers)
    {
        foreach (var layer in layers)
        {
            // Indices continue from the current Slices count; for example, 2 existing slices and 3
            // new layers give indices 2, 3 and 4. Every layer takes the file-wide ZUpHeight and
            // ZDownSpeed.
            var layerData = new ImageLayer(Slices.Count, layer.ZMm, layer.TMm, layer.ExposureTimeSeconds, ZUpHeight, ZDownSpeed);
            layerData.AssignParts(layer.GetParts());
            Slices.Add(layerData);
        }
    }

    protected override void WriteHeader(System.IO.Stream stream)
    {
        var bw = new System.IO.BinaryWriter(stream);
        // Bytes before the preview data, counting one byte per mark character: 48 for magic and
        // nine uints, 16 for headerMark and headerLength, 68 for ten floats plus seven int or
        // float fields, 12 for the three extras, and 28 for the preview mark, length, width,
        // separator and height, 172 in all.
        const int offset = 172;
        // For example, a 1000-byte preview puts the layer definition at 1172.
        this.layerDefinitionOffset = (uint)(offset + this.previewData.Length);
        // Skips the 12-byte mark, the 4-byte length and then layerDefinitionLength bytes; with a
        // length of 324 the example above gives 1512.
        this.layerImageOffset = this.layerDefinitionOffset + 12u + 4u + this.layerDefinitionLength;
        // Write order must match the read order in WriteBody, since both depend on fixed
        // positions.
        bw.Write(this.magic);
        bw.Write(this.Version);
        bw.Write(this.areaCount);
        bw.Write(this.headerOffset);
        bw.Write(this.headerReserved);
        bw.Write(this.previewOffset);
        bw.Write(this.previewReserved);
        bw.Write(this.layerDefinitionOffset);
        bw.Write(this.layerDefinitionReserved);
        bw.Write(this.layerImageOffset);
        bw.Write(this.headerMark);
        bw.Write(this.headerLength);
        bw.Write(this.XyPixelSize);
        bw.Write(this.ZThickness);
        bw.Write(this.ExposureTime);
        bw.Write(this.OffTime);
        bw.Write(this.BottomExposureTime);
        bw.Write(this.BottomLayerCount);
        bw.Write(this.ZUpHeight);
        bw.Write(this.ZUpSpeed);
        bw.Write(this.ZDownSpeed);
        bw.Write(this.Volume);
        bw.Write(this.AntiAliasingLevel);
        bw.Write(this.ResolutionX);
        bw.Write(this.ResolutionY);
        bw.Write(this.Weight);
        bw.Write(this.Price);
        bw.Write(this.ResinType);
        // The flag is stored as a 4-byte integer, 0 or 1.
        bw.Write(System.Convert.ToInt32(value: this.IndividualLayerParameters));
        bw.Write(this.headerExtra1);
        bw.Write(this.headerExtra2);
        bw.Write(this.headerExtra3);
        bw.Write(this.previewMark);
        bw.Write(this.previewLength);
        bw.Write(this.previewWidth);
        bw.Write(this.previewSeparator);
        bw.Write(value: this.previewHeight);
        bw.Write(this.previewData);
        bw.Write(this.layerDefinitionMark);
        bw.Write(this.layerDefinitionLength);
        bw.Write(this.LayersCount);
        // Writes 32 zero bytes per layer after the count, for example 320 bytes for 10 layers.
        var emptyArray = new byte[32 * (int)this.LayersCount];

        stream.Write(buffer: emptyArray, offset: 0, count: emptyArray.Length);
    }

    protected override void WriteBody(System.IO.Stream stream)
    {
        // Reads the header back in the same order WriteHeader writes it, loading every field and
        // building the preview bitmap.
        var br = new System.IO.BinaryReader(input: stream);
        this.magic = br.ReadChars(count: 12);
        this.Version = br.ReadUInt32();
        this.areaCount = br.ReadUInt32();
        this.headerOffset = br.ReadUInt32();
        this.headerReserved = br.ReadUInt32();
        this.previewOffset = br.ReadUInt32();
        this.previewReserved = br.ReadUInt32();
        this.layerDefinitionOffset = br.ReadUInt32();
        this.layerDefinitionReserved = br.ReadUInt32();
        this.layerImageOffset = br.ReadUInt32();
        this.headerMark = br.ReadChars(count: 12);
        this.headerLength = br.ReadUInt32();
        this.XyPixelSize = br.ReadSingle();
        this.ZThickness = br.ReadSingle();
        this.ExposureTime = br.ReadSingle();
        this.OffTime = br.ReadSingle();
        this.BottomExposureTime = br.ReadSingle();
        this.BottomLayerCount = br.ReadSingle();
        this.ZUpHeight = br.ReadSingle();
        this.ZUpSpeed = br.ReadSingle();
        this.ZDownSpeed = br.ReadSingle();
        this.Volume = br.ReadSingle();
        this.AntiAliasingLevel = br.ReadInt32();
        this.ResolutionX = br.ReadInt32();
        this.ResolutionY = br.ReadInt32();
        this.Weight = br.ReadSingle();
        this.Price = br.ReadSingle();
        this.ResinType = br.ReadInt32();
        this.IndividualLayerParameters = System.Convert.ToBoolean(value: br.ReadInt32());
        this.headerExtra1 = br.ReadUInt32();
        this.headerExtra2 = br.ReadUInt32();
        this.headerExtra3 = br.ReadUInt32();
        this.previewMark = br.ReadChars(count: 12);
        this.previewLength = br.ReadUInt32();
        this.previewWidth = br.ReadInt32();
        this.previewSeparator = br.ReadChars(count: 4);
        this.previewHeight = br.ReadInt32();
        // Computed as a long so large dimensions cannot overflow: 50000 × 50000 × 2 is
        // 5,000,000,000, above int.MaxValue.
        long previewSize = (long)this.previewHeight * this.previewWidth * 2;
        // Rejects negative dimensions, sizes too large for ReadBytes' int count and sizes past the
        // end of the stream before reading any preview bytes. For example, 224 × 168 gives 75264
        // bytes, accepted if that many remain.
        if (this.previewWidth < 0 || this.previewHeight < 0 || previewSize > int.MaxValue || previewSize > br.BaseStream.Length - br.BaseStream.Position)
        {
            throw new System.IO.InvalidDataException();
        }
        this.previewData = br.ReadBytes(count: (int)previewSize);
        // The preview bytes are expanded to pixels and wrapped as a BGRA bitmap, which is added to
        // the exporter's bitmap list.
        var pixels = PixelRunCodec.ExpandRgb555Runs(this.previewWidth, this.previewHeight, this.previewData);
        var previewBitmap = SkiaHelpers.CreateBitmapFromBytes(pixels, this.previewWidth, this.previewHeight, new System.Nullable<SkiaSharp.SKColorType>(SkiaSharp.SKColorType.Bgra8888));
        this.GetBitmaps().Add(previewBitmap);
        // Seeks to the stored offset, so any bytes between the preview and the layer definition
        // are skipped; the stream must support seeking.
        br.BaseStream.Position = this.layerDefinitionOffset;
        this.layerDefinitionMark = br.ReadChars(count: 12);
        this.layerDefinitionLength = br.ReadUInt32();
        this.LayersCount = br.ReadUInt32();
        // Width and height are resolution × XyPixelSize / 1000, for example 1440 × 50 / 1000 = 72;
        // the layer count comes from the definition block.
        this.SetSliceGeometry(this.ResolutionX * this.XyPixelSize / 1000f, this.ResolutionY * this.XyPixelSize / 1000f, this.ResolutionX, this.ResolutionY, (int)this.LayersCount);
    }

    protected override void WriteLayer(System.IO.Stream stream, int index)
    {
        // Layers are spaced ZThickness apart, with each center half a layer above the layer's
        // bottom. At 0.05, index 0 sits at 0.025 and index 3 at 0.175; the remaining arguments are
        // 0.
        var layer = new ImageLayer(index, 0.5f * this.ZThickness + index * this.ZThickness, this.ZThickness, 0f, 0f, 0f);
        // The layer writes itself with this exporter passed in, then is appended to Slices.
        layer.WriteTo(stream, this);
        this.Slices.Add(layer);
    }
}
