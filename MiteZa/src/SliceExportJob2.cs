/// <summary>
/// Collects slice layers and writes them to one CLI file. AddSliceItems copies each layer into a
/// LengthCalculator appended to Layers. Export builds the file path from the first layer and hands
/// the whole list to CliExporter between BeginExport and EndExport.
/// </summary>
internal sealed class SliceExportJob2 : ExportBase {
    public SliceExportJob2(string outputPath, MiteZa.fsettings.Machine machine, MiteZa.fsettings.PrintProfile profile, SkiaSharp.SKBitmap preview, int level, float scale) : base(machine, outputPath) {
        SetHasMachine(true);
        Level = level;
    }

    public SliceExportJob2(string outputPath) : base(outputPath) {
        SetHasMachine(false);
    }

    public override string GetOutputPath() {
        return OutputPath;
    }

    public override void AddSliceItems(System.Collections.Generic.List<Layer> layers) {
        foreach (Layer layer in layers) {
            // Layers.Count is the new copy's index, so numbering continues across repeated calls.
            LengthCalculator copy = new LengthCalculator(Layers.Count, layer.ZMm, layer.TMm, null);
            copy.AssignParts(layer.GetParts());
            Layers.Add(copy);
        }
    }

    public override void Export(System.Func<bool> cancelRequested) {
        // With no layers, nothing is written and BeginExport is never called.
        if (Layers.Count == 0) {
            return;
        }

        BeginExport();

        string path = OutputPath + FileSystemUtils.GetDirectorySeparator() + Layers[0].ExpandPlaceholders(GetFileNameTemplate(), this) + StringPool.GetString(313601323);

        new CliExporter(null, null, path, Layers).SetActive(true);
        EndExport();
    }

    protected override void OnProgress(int progress) {
    }

    public override bool ImportStream(System.IO.Stream stream, string name) {
        return false;
    }

    public override void Process(System.Collections.Generic.List<TimedTask> tasks, System.Collections.Generic.List<ProgressReporterBase> reporters, bool flag, System.Func<bool> cancelRequested) {
    }
}
