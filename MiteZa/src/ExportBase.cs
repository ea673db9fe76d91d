using System;
using System.Collections.Generic;
using System.IO;
using MiteZa.fsettings;

/// <summary>
/// Base of the export jobs that write their whole output in Run (SLC, CLI, SVG, G-code, CHF,
/// WelbeTia 3MF). SliceJob2 never uses the direct-write path for them, so the per-layer render
/// members of PrintJob get plain defaults here. The jobs override the PrintJob members under
/// names of their own; each abstract or virtual member of PrintJob leads through those names in
/// turn, so an override under any of them is reached, and the last one holds the default.
/// </summary>
internal abstract class ExportBase : PrintJob
{
    protected ExportBase(Machine machine, string printJobPath)
        : base(machine, printJobPath)
    {
    }

    protected ExportBase(string printJobPath)
        : base(printJobPath)
    {
    }

    // The jobs reach PrintJob's members under names of their own: the prepared flag (set when
    // built from a machine), the layer count, the output path, the slices, the output path with
    // its extension, the preview bitmaps, the file name template, and the steps before and after
    // writing (PrepareOutputFolder and Finish, as in PrintJob.Run).

    protected void SetHasMachine(bool value) => SetIsPrepared(value);

    protected void Configure(bool value) => SetIsPrepared(value);


    protected int Level { get => SliceCount; set => SliceCount = value; }

    protected int ExportOption { get => SliceCount; set => SliceCount = value; }


    protected string OutputPath => FilePath;

    protected string OutputDirectory => FilePath;


    protected List<Layer> Layers => Slices;

    protected string GetFileNameTemplate() => GetSliceFileName();

    protected string GetFileNamePattern() => GetSliceFileName();

    protected void BeginExport() => PrepareOutputFolder();

    protected void EndExport() => Finish();

    // Output name: GetFormatName, GetOutputName, GetOutputPath, GetOutputFolder.

    public override string GetFormatName()
    {
        return GetOutputName();
    }

    public virtual string GetOutputName()
    {
        return GetOutputPath();
    }

    public virtual string GetOutputPath()
    {
        return GetOutputFolder();
    }

    public virtual string GetOutputFolder()
    {
        return FilePath;
    }

    // Taking over the sliced layers: LoadSlices, BuildPages, AppendPages, AddSliceItems,
    // AppendFromList, LoadLayers.

    public override void LoadSlices(List<Layer> slices)
    {
        BuildPages(slices);
    }

    public virtual void BuildPages(List<Layer> layers)
    {
        AppendPages(layers);
    }

    public virtual void AppendPages(List<Layer> layers)
    {
        AddSliceItems(layers);
    }

    public virtual void AddSliceItems(List<Layer> layers)
    {
        AppendFromList(layers);
    }

    public virtual void AppendFromList(List<Layer> layers)
    {
        LoadLayers(layers);
    }

    /// <summary>
    /// One slice per layer, numbered in order, with the layer's height, thickness and parts.
    /// </summary>
    public virtual void LoadLayers(List<Layer> layers)
    {
        foreach (Layer item in layers)
        {
            LayerStream layer = new LayerStream(Slices.Count, item.ZMm, item.TMm, null);
            layer.AssignParts(item.GetParts());
            Slices.Add(layer);
        }
    }

    // Writing the output: Run, ExecuteExport, Export, ExportFiles, SaveArchive.

    public override void Run(Func<bool> stake)
    {
        ExecuteExport(stake);
    }

    public virtual void ExecuteExport(Func<bool> isCancelled)
    {
        Export(isCancelled);
    }

    public virtual void Export(Func<bool> isCancelled)
    {
        ExportFiles(isCancelled);
    }

    public virtual void ExportFiles(Func<bool> isCancelled)
    {
        SaveArchive(isCancelled);
    }

    public virtual void SaveArchive(Func<bool> isCancelled)
    {
        base.Run(isCancelled);
    }

    // Reading an imported job: ImportFiles, SortPages.

    public override void ImportFiles(Func<bool> stake)
    {
        SortPages(stake);
    }

    public virtual void SortPages(Func<bool> isCancelled)
    {
        base.ImportFiles(isCancelled);
    }

    // One slice of the output: ProcessLayer, OnProgressChanged, WritePageFile, OnProgress,
    // OnStepChanged. These jobs write in Run, so the default does nothing.

    protected override void ProcessLayer(int sliceIndex)
    {
        OnProgressChanged(sliceIndex);
    }

    protected virtual void OnProgressChanged(int sliceIndex)
    {
        WritePageFile(sliceIndex);
    }

    protected virtual void WritePageFile(int sliceIndex)
    {
        OnProgress(sliceIndex);
    }

    protected virtual void OnProgress(int sliceIndex)
    {
        OnStepChanged(sliceIndex);
    }

    protected virtual void OnStepChanged(int sliceIndex)
    {
    }

    // Files of an imported job the job reads itself: IsFileHandled, TryLoad, ImportPage,
    // ImportStream, TryImport.

    public override bool IsFileHandled(Stream stream, string name)
    {
        return TryLoad(stream, name);
    }

    public virtual bool TryLoad(Stream stream, string name)
    {
        return ImportPage(stream, name);
    }

    public virtual bool ImportPage(Stream stream, string name)
    {
        return ImportStream(stream, name);
    }

    public virtual bool ImportStream(Stream stream, string name)
    {
        return TryImport(stream, name);
    }

    public virtual bool TryImport(Stream stream, string name)
    {
        return base.IsFileHandled(stream, name);
    }

    // Direct writing while rendering: WriteOutput, ExportAll, RunSlicing, Process, LoadItems,
    // Prepare. Not used for these jobs unless one overrides it.

    public override void WriteOutput(List<TimedTask> tasks, List<ProgressReporterBase> reporters, bool flag, Func<bool> stake)
    {
        ExportAll(tasks, reporters, flag, stake);
    }

    public virtual void ExportAll(List<TimedTask> tasks, List<ProgressReporterBase> reporters, bool flag, Func<bool> stake)
    {
        RunSlicing(tasks, reporters, flag, stake);
    }

    public virtual void RunSlicing(List<TimedTask> tasks, List<ProgressReporterBase> reporters, bool flag, Func<bool> stake)
    {
        Process(tasks, reporters, flag, stake);
    }

    public virtual void Process(List<TimedTask> tasks, List<ProgressReporterBase> reporters, bool flag, Func<bool> stake)
    {
        LoadItems(tasks, reporters, flag, stake);
    }

    public virtual void LoadItems(List<TimedTask> tasks, List<ProgressReporterBase> reporters, bool flag, Func<bool> stake)
    {
        Prepare(tasks, reporters, flag, stake);
    }

    public virtual void Prepare(List<TimedTask> tasks, List<ProgressReporterBase> reporters, bool flag, Func<bool> stake)
    {
    }

    // Export preparation: InitExport under its second name.

    public override bool InitExport()
    {
        return InitExportCore();
    }

    public virtual bool InitExportCore()
    {
        return base.InitExport();
    }

    // Per-layer rendering state (render path only): the job is busy from the first layer index
    // until reset.

    public override void SetLayerIndex(uint layerIndex)
    {
        BeginPass(layerIndex);
    }

    public virtual void BeginPass(uint layerIndex)
    {
        SetIsBusy(true);
    }

    public override bool IsLayerValid(uint layerIndex)
    {
        return CanSkipPass(layerIndex);
    }

    public virtual bool CanSkipPass(uint layerIndex)
    {
        return false;
    }

    public override void SetLayerSize(uint layerIndex, Vector2 size)
    {
        OnPageProgress(layerIndex, size);
    }

    public virtual void OnPageProgress(uint layerIndex, Vector2 size)
    {
    }

    public override void Reset()
    {
        EndPass();
    }

    public virtual void EndPass()
    {
        SetIsBusy(false);
    }

    public override void SetLayerCount(int layerCount)
    {
        ReportPageStored(layerCount);
    }

    public virtual void ReportPageStored(int layerCount)
    {
    }

    public override SliceStatistics CreateLayerInfo()
    {
        return CreateContext();
    }

    public virtual SliceStatistics CreateContext()
    {
        return new SliceStatistics();
    }

    public override void ClearLayers()
    {
        RefreshCurrentPage();
    }

    public virtual void RefreshCurrentPage()
    {
    }
}
