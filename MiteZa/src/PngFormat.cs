/// <summary>
/// One PNG layer of the PulseSlicer export (SliceExportJob). The layer is rendered up to three
/// times, once per material group, and each PNG is kept until ProcessLayer writes it to its
/// folder.
/// </summary>
internal sealed class PngFormat : PngImageHandler
{
    private byte[] primaryBytes;
    private byte[] secondaryBytes;
    private byte[] tertiaryBytes;

    public PngFormat(int layerNr, float zMm, float tMm, string name) : base(layerNr, zMm, tMm, name) { }

    /// <summary>
    /// The PulseSlicer export is not a SliceExporter, so the encoder takes 8-bit grey PNGs of the
    /// renderer's slice size directly.
    /// </summary>
    protected override ByteSink CreateLayerSlice(SliceRendererBase renderer, SlotPool pool)
    {
        return new PngEncoder(renderer.GetSliceSize(), renderer.GetPixelDensity(), 8, false);
    }

    /// <summary>
    /// PNG of the parts of the primary material profile (all parts in single mode).
    /// </summary>
    public byte[] GetPrimaryBytes()
    {
        return primaryBytes;
    }

    public void SetPrimaryBytes(byte[] value)
    {
        primaryBytes = value;
    }

    /// <summary>
    /// PNG of the parts of the secondary material profile.
    /// </summary>
    public byte[] GetSecondaryBytes()
    {
        return secondaryBytes;
    }

    public void SetSecondaryBytes(byte[] value)
    {
        secondaryBytes = value;
    }

    /// <summary>
    /// PNG of all visible parts.
    /// </summary>
    public byte[] GetTertiaryBytes()
    {
        return tertiaryBytes;
    }

    public void SetTertiaryBytes(byte[] value)
    {
        tertiaryBytes = value;
    }

    /// <summary>
    /// The three PNGs are released with the layer.
    /// </summary>
    public override void Dispose()
    {
        primaryBytes = null;
        secondaryBytes = null;
        tertiaryBytes = null;
        base.Dispose();
    }
}
