/// <summary>
/// Adds a block of support layers beneath an already rendered slice stack. RenderAll first shifts
/// every existing layer up, by the layer count and by the bottom layer count times the layer
/// height, and renames each slice file to match its new number. Next it recolours model pixels of
/// the original bottom slice to the support colour and writes that image as new slices inserted at
/// the front of the list. Finally it restores the bottom slice's original pixels. RenderLayer and
/// FinishRender do nothing. Only exporters that produce PNG or TIFF slices receive support layers.
/// </summary>
internal sealed class InkjetSupportLayers : PrintJobBase {
    public InkjetSupportLayers(MiteZa.fsettings.Machine machine, string name) : base(machine, ResourceStrings.LocalizedString215()) {
        IsSequential = true;
        bottomLayerCount = machine.InkjetSupportBottomLayers;
        this.name = name;
        // The setting values are cast to byte; the Max and Min calls around them leave a byte
        // unchanged.
        backgroundColor = System.Math.Min(System.Math.Max((byte)machine.InkjetBgColor, (byte)0), (byte)255);
        modelColor = System.Math.Min(System.Math.Max((byte)machine.InkjetModelColor, (byte)0), (byte)255);
        supportColor = System.Math.Min(System.Math.Max((byte)machine.InkjetSupportColor, (byte)0), (byte)255);
    }

    public override void RenderAll(SliceRendererBase renderer, System.Func<bool> isCancelled) {
        if (bottomLayerCount < 1) return;
        renderer.SliceCount += bottomLayerCount;
        // Layer height, shift and start Z all come from the bottom slice and are read before the
        // loop below moves its ZMm.
        float zOffset = renderer.Slices[0].TMm * bottomLayerCount;
        float layerHeight = renderer.Slices[0].TMm;
        float startZ = renderer.Slices[0].ZMm;
        int count = renderer.Slices.Count;
        int index = 0;
        while (index < count) {
            // Walks from the top layer down. When file names follow the layer number, each rename
            // then targets a name that a higher layer has already vacated.
            Layer layer = renderer.Slices[count - index - 1];
            layer.LayerNrZeroBased += bottomLayerCount;
            layer.LayerNrOneBased += bottomLayerCount;
            layer.ZMm += zOffset;
            string oldPath = renderer.FilePath + FileSystemUtils.GetDirectorySeparator() + layer.Filename;
            string expanded = layer.ExpandPlaceholders(renderer.GetSliceFileName(), renderer);
            string newName = expanded;
            string newPath = renderer.FilePath + FileSystemUtils.GetDirectorySeparator() + newName;
            System.IO.File.Move(oldPath, newPath);
            layer.Filename = newName;
            index++;
        }
        SliceDataBase first = (SliceDataBase)renderer.Slices[0];
        using (var input = new System.IO.FileStream(renderer.FilePath + FileSystemUtils.GetDirectorySeparator() + first.Filename, System.IO.FileMode.Open)) {
            first.WriteTo(input, renderer);
        }
        // The untouched copy is kept so the bottom slice's own image can be restored after the
        // supports are written.
        byte[] pixels = first.EncodeLayer(renderer, null);
        byte[] originalPixels = (byte[])pixels.Clone();
        for (int i = 0; i < pixels.Length; i++) {
            // Only pixels exactly equal to modelColor become supportColor; every other value is
            // left as it is.
            if (pixels[i] == modelColor) pixels[i] = supportColor;
        }
        first.DecodeLayer(pixels, renderer);
        float z = startZ;
        for (int layerIndex = 0; layerIndex < bottomLayerCount; layerIndex++) {
            SliceDataBase support = null;
            // The slice type is picked from the renderer. For any other renderer nothing is
            // written or inserted for that layer, though z still advances.
            if (renderer is SliceExporter) support = new PngImageHandler(layerIndex, z, layerHeight, null);
            if (renderer is SliceExportDocument) support = new TiffImageCodec(layerIndex, z, layerHeight, null);
            if (support != null) {
                support.SetSliceData(first.GetSliceData());
                support.peakUsage = first.peakUsage;
                support.remainingArea = first.remainingArea;
                support.totalArea = first.totalArea;
                support.Filename = support.ExpandPlaceholders(renderer.GetSliceFileName(), renderer);
                using (var output = new System.IO.FileStream(renderer.FilePath + FileSystemUtils.GetDirectorySeparator() + support.Filename, System.IO.FileMode.Create)) {
                    support.ReadFrom(output, renderer);
                }
                // Inserting at layerIndex places the supports in order ahead of the original
                // layers, which were already renumbered to make room.
                renderer.Slices.Insert(layerIndex, support);
            }
            z += layerHeight;
        }
        first.DecodeLayer(originalPixels, renderer);
    }

    public override void RenderLayer(SliceRendererBase renderer, SliceDataBase slice, int layerIndex) {

    }
    public void FinishRender() {
    }
    private readonly int bottomLayerCount;
    private readonly byte backgroundColor;
    private readonly string name = string.Empty;
    private readonly byte modelColor = 255;
    private readonly byte supportColor = 127;
}
