/*
 * Defines the abstract base for sliced print jobs. It holds the layer list, the output folder, the
 * zip settings and the buffered export files, and it supplies the shared export and import
 * pipelines that format-specific subclasses plug into. For export, Run prepares the folder and
 * calls the subclass's ProcessLayer once per layer, checking for cancellation before each one.
 * Finish then either writes every machine-configured side file through ExportJob or flushes the
 * buffered streams, and can afterwards zip the folder and remove it. For import, ImportFiles walks
 * a zip or a folder, offering each entry to IsFileHandled and then to AddFile, before
 * OnAfterImport runs and the slice count is updated. Static factories choose the concrete subclass
 * either from an existing file's extension or contents, or from a machine's slice format id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using MiteZa;
using MiteZa.fobject;
using MiteZa.fsettings;
using MiteZa.objects;
using MiteZa.slicer;
using MiteZa.slicer.creationworkshop;
using SkiaSharp;
using DirectoryInfo = System.IO.DirectoryInfo;
using Path = System.IO.Path;

/// <summary>
/// Base of every slice format. Besides the abstract per-format hooks, it carries file-location, zip
/// and flip settings that the localized attributes expose to a property grid, and it implements
/// IVariableProvider through GetVariables.
/// </summary>
[LocalizedText("PrintJob")]
public abstract class PrintJob : IDisposable, IVariableProvider
{
    #region Variables

    /// <summary>
    /// The path constructor assigns a fresh Guid here for every new job.
    /// </summary>
    private Guid _jobUid;
    private bool _isEnabled = true;
    private bool _isBusy;
    private bool _isDirty;

    /// <summary>
    /// The preview background starts as white until BackgroundColor is set.
    /// </summary>
    private SKColor _previewBackgroundColor = SKColors.White;
    private bool _displayModeFlipX;
    private bool _displayModeFlipY;
    /// <summary>
    /// This is the layer list that Run walks and that ExportJob describes. Its Count gives the loop
    /// bounds in both, and after an import it becomes SliceCount.
    /// </summary>
    private List<Layer> _slices = new List<Layer>();

    /// <summary>
    /// While exporting, this holds the output folder. During a zipped import it holds the archive
    /// file path until ImportFiles trims the extension off.
    /// </summary>
    private string _folderPath;
    private string _zipExtension;
    /// <summary>
    /// When true, Finish packs the folder into GetZipPath(), and ImportFiles opens FilePath as an
    /// archive instead of listing a folder.
    /// </summary>
    private bool _zipped;

    private bool _deleteFolderAfterZip;
    private string _sliceFileName;
    private string _jobName;
    private string _description;

    /// <summary>
    /// _exportFiles and _exportFileNames are parallel lists. AddFile appends to both, and
    /// CopyStreamsToFiles writes nothing unless their counts match.
    /// </summary>
    private List<MemoryStream> _exportFiles = new List<MemoryStream>();
    private List<string> _exportFileNames = new List<string>();
    private List<MachineExportFile> _exportFileParameters = new List<MachineExportFile>();
    /// <summary>
    /// The job owns these bitmaps; Dispose disposes each one and empties the list.
    /// </summary>
    private List<SKBitmap> _exportPreviewFiles = new List<SKBitmap>();
    /// <summary>
    /// The machine constructor fills this from the machine's SizeX and SizeY.
    /// </summary>
    private Vector2 _imageSize;
    private bool _isPrepared;
    private int _sliceCount;

    public DisplaySettings settingsHolder;

    private List<StlModel> _partsToSlice = new List<StlModel>();
    private List<FLinkedCopy> linkedCopies = new List<FLinkedCopy>();

    [Browsable(false)]
    public List<PrintJobBase> browsableSlices = new List<PrintJobBase>();
    #endregion

    #region abstract members

    /// <summary>
    /// These are the subclass hooks. Of them, the shared code in this class calls only
    /// ProcessLayer, once for each layer index, from Run.
    /// </summary>
    public abstract void LoadSlices(List<Layer> slices);
    public abstract void WriteOutput(List<TimedTask> tasks, List<ProgressReporterBase> reporters, bool flag, Func<bool> stake);
    protected abstract void ProcessLayer(int sliceIndex);
    public abstract string GetFormatName();
    public abstract void SetLayerIndex(uint layerIndex);
    public abstract bool IsLayerValid(uint layerIndex);
    public abstract void SetLayerSize(uint layerIndex, Vector2 size);
    public abstract void Reset();
    public abstract void SetLayerCount(int layerCount);
    public abstract SliceStatistics CreateLayerInfo();
    public abstract void ClearLayers();
    #endregion

    #region functions

    /// <summary>
    /// Chains to the path constructor first, so the flips it copies from the session's current
    /// machine are then overwritten by this machine's values. Image size, names and zip options are
    /// copied only here.
    /// </summary>
    public PrintJob(Machine machine, string printJobPath)
        : this(printJobPath)
    {
        SetImageSize(new Vector2(machine.SizeX, machine.SizeY));
        FlipY = machine.FlipY;
        FlipX = machine.FlipX;
        SetJobName(machine.SliceJobName);
        SetSliceFileName(machine.SliceFileName);
        SetDescription(machine.Name);
        Zipped = machine.Zip;
        ZipExtension = machine.ZipExtension;
        SetDeleteFolderAfterZip(machine.DeleteFolderAfterZip);
    }

    /// <summary>
    /// Init new print job
    /// </summary>
    public PrintJob(string printJobPath)
    {
        // Every new job starts enabled, not busy and not dirty, with a new id. The flips take the
        // current session machine's values when one exists; otherwise they stay false.
        FilePath = printJobPath;
        SetIsEnabled(true);
        SetJobId(Guid.NewGuid());
        SetIsBusy(false);
        SetIsDirty(false);
        if (PrintSession.GetCurrentMachine() != null)
        {
            FlipY = PrintSession.GetCurrentMachine().FlipY;
            FlipX = PrintSession.GetCurrentMachine().FlipX;
        }
    }

    /// <summary>
    /// The accessor pairs below neither validate nor raise notifications, so callers must keep
    /// related values consistent themselves.
    /// </summary>
    public Guid GetJobId()
    {
        return _jobUid;
    }
    public void SetJobId(Guid value)
    {
        _jobUid = value;
    }

    public bool GetIsEnabled()
    {
        return _isEnabled;
    }
    public void SetIsEnabled(bool value)
    {
        _isEnabled = value;
    }

    public bool GetIsBusy()
    {
        return _isBusy;
    }
    public void SetIsBusy(bool value)
    {
        _isBusy = value;
    }

    public bool GetIsDirty()
    {
        return _isDirty;
    }
    public void SetIsDirty(bool value)
    {
        _isDirty = value;
    }

    [LocalizedCategory("General")]
    [LocalizedDisplayName("Color")]
    public SKColor BackgroundColor
    {
        get => _previewBackgroundColor;
        set
        {
            _previewBackgroundColor = value;
        }
    }

    [LocalizedCategory("DisplayMode")]
    [LocalizedDisplayName("FlipInXDirection")]
    public bool FlipX
    {
        get
        {
            return _displayModeFlipX;
        }
        set
        {
            _displayModeFlipX = value;
        }
    }

    [LocalizedCategory("DisplayMode")]
    [LocalizedDisplayName("FlipInYDirection")]
    public bool FlipY
    {
        get
        {
            return _displayModeFlipY;
        }
        set
        {
            _displayModeFlipY = value;
        }
    }
    /// <summary>
    /// The setter replaces the list reference itself. Run rereads Slices.Count on each iteration,
    /// and ExportJob reads it while building the job description.
    /// </summary>
    [Browsable(false)]
    [LocalizedKey("Slices")]
    public List<Layer> Slices
    {
        get
        {
            return _slices;
        }
        set
        {
            _slices = value;
        }
    }

    /// <summary>
    /// Slice folder to write to/extract to/...
    /// </summary>
    [LocalizedKey("Path")]
    [LocalizedCategory("File")]
    [LocalizedDisplayName("Path")]
    public string FilePath
    {
        get
        {
            return _folderPath;
        }
        set
        {
            _folderPath = value;
        }
    }

    /// <summary>
    /// GetZipPath strips the joining pool string from this value before appending it, so the
    /// extension may be stored with or without that string.
    /// </summary>
    [LocalizedKey("ZipExtension")]
    [LocalizedCategory("File")]
    [LocalizedDisplayName("ZipExtension")]
    public string ZipExtension
    {
        get
        {
            return _zipExtension;
        }
        set
        {
            _zipExtension = value;
        }
    }

    /// <summary>
    /// Data in zip format
    /// </summary>
    [LocalizedKey("Zipped")]
    [LocalizedCategory("File")]
    [LocalizedDisplayName("Zipped")]
    public bool Zipped
    {
        get
        {
            return _zipped;
        }
        set
        {
            _zipped = value;
        }
    }
    /// <summary>
    /// Finish honours this flag only after it has written an archive; deletion errors are swallowed
    /// there.
    /// </summary>
    public bool GetDeleteFolderAfterZip()
    {
        return _deleteFolderAfterZip;
    }
    public void SetDeleteFolderAfterZip(bool value)
    {
        _deleteFolderAfterZip = value;
    }

    public string GetSliceFileName()
    {
        return _sliceFileName;
    }
    public void SetSliceFileName(string value)
    {
        _sliceFileName = value;
    }

    private string GetJobName()
    {
        return _jobName;
    }
    private void SetJobName(string value)
    {
        _jobName = value;
    }

    /// <summary>
    /// Slicer description
    /// </summary>
    private string GetDescription()
    {
        return _description;
    }
    private void SetDescription(string value)
    {
        _description = value;
    }
    /// <summary>
    /// Holds the buffered file contents: AddFile fills them during import and CopyStreamsToFiles
    /// writes them out. Stream i pairs with GetFileNames()[i].
    /// </summary>
    public List<System.IO.MemoryStream> GetStreams()
    {
        return _exportFiles;
    }
    public void SetStreams(List<System.IO.MemoryStream> value)
    {
        _exportFiles = value;
    }

    public List<string> GetFileNames()
    {
        return _exportFileNames;
    }
    public void SetFileNames(List<string> value)
    {
        _exportFileNames = value;
    }
    public List<MachineExportFile> GetExportFiles()
    {
        return _exportFileParameters;
    }
    public void SetExportFiles(List<MachineExportFile> value)
    {
        _exportFileParameters = value;
    }
    /// <summary>
    /// Dispose releases these bitmaps, so anything added here must not be disposed elsewhere.
    /// </summary>
    public List<SKBitmap> GetBitmaps()
    {
        return _exportPreviewFiles;
    }
    public void SetBitmaps(List<SKBitmap> value)
    {
        _exportPreviewFiles = value;
    }
    public Vector2 GetImageSize()
    {
        return _imageSize;
    }
    public void SetImageSize(Vector2 value)
    {
        _imageSize = value;
    }
    public bool GetIsPrepared()
    {
        return _isPrepared;
    }
    public void SetIsPrepared(bool value)
    {
        _isPrepared = value;
    }

    /// <summary>
    /// The grid shows this as read-only, but code sets it: ImportFiles assigns Slices.Count to it
    /// once the import completes.
    /// </summary>
    [ReadOnly(true)]
    [LocalizedCategory("General")]
    [LocalizedDisplayName("LayerCount")]
    [LocalizedKey("SliceCount")]
    public int SliceCount
    {
        get { return _sliceCount; }
        set { _sliceCount = value; }
    }
    [Browsable(false)]
    [LocalizedKey("Parts")]
    public List<StlModel> Parts
    {
        get { return _partsToSlice; }
        set { _partsToSlice = value; }
    }
    [Browsable(false)]
    [LocalizedKey("LinkedCopies")]
    public List<FLinkedCopy> LinkedCopies
    {
        get { return linkedCopies; }
        set { linkedCopies = value; }
    }
    /// <summary>
    /// Exposes two template variables. The text entry holds the last non-empty segment of FilePath,
    /// and the scalar holds the current session geometry's volume.
    /// </summary>
    public List<ConfigEntry> GetVariables()
    {
        TextValueNode stringExtension = new TextValueNode(StringPool.GetString(313730436), String.Empty);
        // The text value stays empty when FilePath is null or empty. For example, with separator
        // '/' and FilePath 'out/job1/', RemoveEmptyEntries drops the trailing empty part, so the
        // value becomes 'job1'.
        if (!string.IsNullOrEmpty(this.FilePath))
        {
            string[] filenameparts = this.FilePath.Split(new[] { FileSystemUtils.GetDirectorySeparator() }, StringSplitOptions.RemoveEmptyEntries);
            if (filenameparts.Length > 0)
            {
                stringExtension.SetValue(filenameparts[filenameparts.Length - 1]);
            }
        }

        List<ConfigEntry> lbExtraVariablesForType = new List<ConfigEntry>
        {
            stringExtension,
            new ScalarParameter2(StringPool.GetString(313780328), PrintSession.Geometry.Volume)
        };
        return lbExtraVariablesForType;
    }
    /// <summary>
    /// Static counterpart of GetVariables. It uses the same two variable names but fixed values,
    /// instead of values read from FilePath or the session geometry, so no job instance is needed.
    /// </summary>
    public static List<ConfigEntry> GetExtraVariablesForType()
    {
        return new List<ConfigEntry>
        {
            new ScalarParameter2(StringPool.GetString(313780328), 1f),
            new TextValueNode(StringPool.GetString(313730436), StringPool.GetString(313730678))
        };
    }

    /// <summary>
    /// Init sliced-job-export. (create folders also)
    /// </summary>
    public virtual bool InitExport()
    {
        // Stops and returns false at the first failing step. The folder must first be deleted
        // (with user confirmation); for zipped jobs the old archive must then be deleted too. Only
        // after that is the folder recreated, and a creation error is reported through the app
        // logger rather than thrown.
        if (!FileSystemUtils.DeleteDirectoryWithConfirmation(FilePath))
        {
            return false;
        }
        if (Zipped && !FileSystemUtils.DeleteFileWithConfirmation(GetZipPath()))
        {
            return false;
        }

        try
        {
            Directory.CreateDirectory(FilePath);
        }
        catch (Exception ex)
        {
            AppBootstrap.GetLogger().ShowException(ex, ResourceStrings.GetText325() + StringPool.GetString(313761014), FilePath);
            return false;
        }
        return true;
    }

    ///<summary> Cleanup created files </summary>
    public virtual void PrepareOutputFolder()
    {
        // Run calls this before processing any layer. An existing folder is cleared through
        // FileSystemUtils, and a missing one is created.
        if (System.IO.Directory.Exists(FilePath))
        {
            FileSystemUtils.ClearDirectory(FilePath);
        }
        else
        {
            Directory.CreateDirectory(FilePath);
        }
    }

    /// <summary>
    /// Writes every side file listed in the current machine's exportfiles into FilePath, then the
    /// format- or white-label-specific extras, and the slice log last, so the log can include the
    /// per-file timings gathered along the way. Apart from Slices and FilePath, every input comes
    /// from PrintSession rather than from fields of this job.
    /// </summary>
    protected virtual void ExportJob()
    {
        List<StlModel> partsToSlice = PrintSession.GetSliceableModels(true);
        // The bounding box spans the sliceable models and supplies the X, Y and Z dimensions
        // recorded below.
        BoundingBox3 boundingBox = new BoundingBox3(partsToSlice, true);
        SliceJob slicejob = new SliceJob(partsToSlice, PrintSession.GetSliceableLinkedCopies());
        // The description is the expanded job-name pattern, with Slices.Count supplied as the
        // slice count.
        slicejob.Description = BuildJobName(PrintSession.GetCurrentPrintProfile(), PrintSession.GetCurrentMachine(), Slices.Count);
        // Volume is the sum of GetTotalWidth over the visible models, divided by 1000. For
        // example, models returning 1500 and 500 give 2.0.
        slicejob.Volume = PrintSession.Models.Where(p => p.IsVisible).Sum(p => p.GetTotalWidth()) / 1000.0f;
        slicejob.VolumeUnit = StringPool.GetString(313730665);
        slicejob.DimensionUnit = StringPool.GetString(313765065);
        //Volume skal hentes ud af metoden som returnerer sammentælling af volume på alle modeller der er med til at blive printet.
        slicejob.DimensionX = boundingBox.Size().VectorX; // mm
        slicejob.DimensionY = boundingBox.Size().VectorY; // mm
        slicejob.DimensionZ = boundingBox.Size().Z; // mm
        slicejob.AmountOfSlices = Slices.Count; // number of slices / number of vat peels
        slicejob.PreviewImage = StringPool.GetString(313730654);
        slicejob.PreviewImage2 = StringPool.GetString(313730636);
        // SpatialFilter takes the file name of the first export entry of type LightMask, or stays
        // empty when the machine lists no such entry.
        if (PrintSession.GetCurrentMachine().exportfiles.Count(exportfile => exportfile.FTypeId == MachineExportFileType.LightMask) > 0)
            slicejob.SpatialFilter = PrintSession.GetCurrentMachine().exportfiles.First(exportfile => exportfile.FTypeId == MachineExportFileType.LightMask).FFileName;
        else
            slicejob.SpatialFilter = string.Empty;
        slicejob.Machine = PrintSession.GetCurrentMachine().Name;
        // The license key, platform and application version are stored in the job file alongside
        // the geometry.
        slicejob.SoftwareLicenseId = AppBootstrap.GetAppSession().GetLicenseKey();
        slicejob.SoftwarePlatform = AppBootstrap.Platform.ToString();
        slicejob.SoftwareVersion = PrintSession.AppVersion.ToString();

        /* Slices */
        slicejob.Slices = new List<MiteZa.slicer.Slice>();
        // Builds one slicer Slice per layer, in layer order. Layers that are SliceDataBase also
        // carry their peakUsage as the white pixel count; all other layers leave that count at its
        // default.
        for (int i = 0; i < Slices.Count; i++)
        {
            var slice = new MiteZa.slicer.Slice()
            {
                FileName = Slices[i].GetFilenameOrDefault(),
                LayerHeightMicron = Slices[i].TMicron,
                ExposureTimeMs = Slices[i].ExposureTimeMs,
                ExposureTimeSeconds = Slices[i].ExposureTimeSeconds,
                LayerNrZeroBased = Slices[i].LayerNrZeroBased,
                LayerNrOneBased = Slices[i].LayerNrOneBased,
                CustomLayerParameters = Slices[i].GetTags(),
                CustomLayerValues = Slices[i].GetLevels(),
                LayerHeightMm = Slices[i].TMm,
                ZLayerPositionMidMm = Slices[i].ZMm,
                ZLayerPositionTopMm = Slices[i].ZMmTop,
                ZLayerPositionBotMm = Slices[i].ZMmBottom
            };
            if (!((object)Slices[i] is SliceDataBase information))
            {
                slicejob.Slices.Add(slice);
                continue;
            }

            slice.WhitePixelcount = information.peakUsage;
            slicejob.Slices.Add(slice);
        }

        // Counts the processed export entries for progress output. SliceLog entries are never
        // counted.
        int totalNrOfFiles = 0;

        // One stopwatch is reused: it is restarted before each file and stopped after it. Each
        // elapsed time is appended to exportTimes as the name, a pool separator string and the
        // milliseconds.
        Stopwatch sw = new Stopwatch();
        List<string> exportTimes = new List<string>();
        foreach (MachineExportFile file in PrintSession.GetCurrentMachine().exportfiles)
        {
            sw.Restart();

            // Make sure the directory of this file exists
            if (file.FFileName.Contains(StringPool.GetString(313769947)))
            {
                // For names containing the pool string, resolves the target's parent folder and
                // creates it if absent, so nested export names can be written.
                var directory = Path.GetDirectoryName(FilePath + FileSystemUtils.GetDirectorySeparator() + file.FFileName);
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
            }

            var path = FilePath + FileSystemUtils.GetDirectorySeparator() + file.FFileName;

            // Progress is reported as files done out of the machine's export entry count.
            Logger.Write(totalNrOfFiles, PrintSession.GetCurrentMachine().exportfiles.Count,
                ResourceStrings.GetString204() + StringPool.GetString(313760844) + file.FFileName + StringPool.GetString(313757229));

            // Dispatches on the export file type, and each branch writes to path. The exceptions
            // are PartStls, which hands FilePath itself to StlExporter, and SliceLog, which waits
            // for the second loop.
            if (file.FTypeId == MachineExportFileType.JobXml)
            {
                slicejob.SaveSlices(path);
            }
            else if (file.FTypeId == MachineExportFileType.LightMask)
            {
                // The light mask is copied only when the machine's custom file exists. Otherwise
                // nothing is written, and the encryption step below skips the entry because
                // File.Exists is false.
                if (File.Exists(PrintSession.GetCurrentMachine().LightMaskCustomPath))
                {
                    File.Copy(PrintSession.GetCurrentMachine().LightMaskCustomPath, path);
                }
            }
            else if (file.FTypeId == MachineExportFileType.MachineAndPrintProfileXml)
            {
                PrintSession.GetCurrentPrintProfile().SaveToFile(path);
            }
            else if (file.FTypeId == MachineExportFileType.MachineXml)
            {
                MachineHelpers.ExportMachineToXml(path, PrintSession.GetCurrentMachine());
            }
            else if (file.FTypeId == MachineExportFileType.MachineJson)
            {
                MachineHelpers.ValidateMachineField(path, PrintSession.GetCurrentMachine());
            }
            else if (file.FTypeId == MachineExportFileType.PrintProfileJson)
            {
                PrintProfileRules.ProfileNameMatches(path, PrintSession.GetCurrentPrintProfile());
            }
            else if (file.FTypeId == MachineExportFileType.SupportProfileXml)
            {
                SupportProfileTools.SaveProfile(path, PrintSession.GetCurrentSupportProfile());
            }
            else if (file.FTypeId == MachineExportFileType.SupportProfileJson)
            {
                SupportProfileTools.MatchProfileName(path, PrintSession.GetCurrentSupportProfile());
            }
            else if (file.FTypeId == MachineExportFileType.JobJson)
            {
                SliceJob ToSave = slicejob;
                JsonFile.SaveJson<SliceJob>(ToSave, path, true);
            }
            else if (file.FTypeId == MachineExportFileType.PreviewPng)
            {
                // The preview's size, transparency, background colour and watermark come from the
                // export entry. The bitmap is encoded as PNG at quality 100, and both bitmap and
                // stream are disposed by the using blocks.
                SKColor col = SkiaHelpers.ParseColor(file.FPreviewBgColor);
                using (SKBitmap unsizedSkBitmap = ToolbarCommands.TopViewExport.RenderSelection(file.FPreviewWidth, file.FPreviewHeight,
                           file.FPreviewTransparentBg, col, file.FPreviewWatermark, null))
                using (FileStream fs = new FileStream(path, FileMode.Create))
                {
                    unsizedSkBitmap.Encode(SKEncodedImageFormat.Png, 100).SaveTo(fs);
                }
            }
            else if (file.FTypeId == MachineExportFileType.TopViewWithNames)
            {
                using (SKBitmap skBitmap = ToolbarCommands.TopViewExport.RenderTopViewImage())
                using (FileStream fs = new FileStream(path, FileMode.Create))
                {
                    skBitmap.Encode(SKEncodedImageFormat.Png, 100).SaveTo(fs);
                }
            }
            else if (file.FTypeId == MachineExportFileType.TopView ||
                     file.FTypeId == MachineExportFileType.BottomView ||
                     file.FTypeId == MachineExportFileType.LeftView ||
                     file.FTypeId == MachineExportFileType.RightView ||
                     file.FTypeId == MachineExportFileType.BackView ||
                     file.FTypeId == MachineExportFileType.FrontView)
            {
                SKColor col = SkiaHelpers.ParseColor(file.FPreviewBgColor);
                // Top is the starting value, so the TopView type needs no branch of its own.
                ViewMode2 panelType = ViewMode2.Top;
                if (file.FTypeId == MachineExportFileType.BottomView)
                {
                    panelType = ViewMode2.Bottom;
                }
                else if (file.FTypeId == MachineExportFileType.LeftView)
                {
                    panelType = ViewMode2.Left;
                }
                else if (file.FTypeId == MachineExportFileType.RightView)
                {
                    panelType = ViewMode2.Right;
                }
                else if (file.FTypeId == MachineExportFileType.FrontView)
                {
                    panelType = ViewMode2.Front;
                }
                else if (file.FTypeId == MachineExportFileType.BackView)
                {
                    panelType = ViewMode2.Back;
                }

                using (SKBitmap skBitmap = ToolbarCommands.TopViewExport.RenderView(file.FPreviewWidth, file.FPreviewHeight,
                           panelType, file.FPreviewTransparentBg, col, file.FPreviewWatermark, file.FPreviewUseMachineBoundingBox))
                using (FileStream fs = new FileStream(path, FileMode.Create))
                {
                    skBitmap.Encode(SKEncodedImageFormat.Png, 100)
                        .SaveTo(fs);
                }
            }
            else if (file.FTypeId == MachineExportFileType.TextFile)
            {
                // The renderer resolves references against Machine, PrintProfile and PrintJob.
                // When the profile may not be exported unlocked and this entry is not encrypted,
                // the renderer is rebuilt without PrintProfile and no profile source is added, so
                // profile values cannot appear in the text.
                var exportTypeFinder = new TemplateRenderer(
                    new[] { typeof(Machine), typeof(PrintProfile), typeof(PrintJob) });
                if (!PrintProfileRules.CanExportUnlocked(PrintSession.GetCurrentPrintProfile()) && !file.FEncrypt)
                {
                    exportTypeFinder = new TemplateRenderer(new[] { typeof(Machine), typeof(PrintJob) });
                }
                else
                {
                    exportTypeFinder.AddSource(PrintSession.GetCurrentPrintProfile());
                }

                exportTypeFinder.AddSource(PrintSession.GetCurrentMachine());
                exportTypeFinder.AddSource(this);
                // A null FFileContent becomes an empty template through ToStringOrEmpty.
                exportTypeFinder.RenderTemplate(CoreExtensions.ToStringOrEmpty(file.FFileContent));
                var exportText = exportTypeFinder.GetOutput();

                // Rewrites the line endings: each line of the rendered text is written followed by
                // the configured end-of-line string. The file therefore always ends with one, and
                // an empty result gives an empty file.
                string lineEnd = FileSystemUtils.GetEndOfLineName(file.FLineEnding);
                using (var reader = new StringReader(exportText))
                using (var writer = new StreamWriter(path))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        writer.Write(line);
                        writer.Write(lineEnd);
                    }
                }
            }
            else if (file.FTypeId == MachineExportFileType.SlicePartsLog)
            {
                // The parts log lists the same sliceable models and linked copies that were used
                // for slicing.
                var slicePartsLog = new ExportLinesWriter(partsToSlice, PrintSession.GetSliceableLinkedCopies());
                slicePartsLog.WriteToFile(path);
            }
            else if (file.FTypeId == MachineExportFileType.PartStls)
            {
                // StlExporter writes into FilePath from the unfiltered sliceable models (argument
                // false) and starts when SetActive(true) is called.
                StlExporter stlExport = new StlExporter(
                    null,
                    null,
                    FilePath,
                    PrintSession.GetAppSettings().ExportStlSettings,
                    false,
                    PrintSession.GetSliceableModels(false),
                    PrintSession.GetSliceableLinkedCopies());
                stlExport.SetActive(true);
            }
            else if (file.FTypeId == MachineExportFileType.SliceLog)
            {
                // SliceLog is skipped here without a timing entry or a count increment; the second
                // loop writes it after every other file.
                continue;
            }

            // Encryption is a post-step on the written file: read it, delete it, encrypt the bytes
            // with the machine key, then write them back. This requires a non-empty key and an
            // existing file, and it never applies to PartStls.
            if (file.FEncrypt && !string.IsNullOrEmpty(PrintSession.GetCurrentMachine().FileEncryptionKey) &&
                file.FTypeId != MachineExportFileType.PartStls && File.Exists(path))
            {
                var fileBytes = File.ReadAllBytes(path);
                File.Delete(path);
                var encryptedBytes = CryptoHelper.EncryptWithKey(fileBytes, PrintSession.GetCurrentMachine().FileEncryptionKey);
                File.WriteAllBytes(path, encryptedBytes);
            }

            sw.Stop();
            exportTimes.Add(file.FFileName + StringPool.GetString(313760777) + sw.ElapsedMilliseconds);
            totalNrOfFiles++;
        }

        /* GCode export for DLP */
        sw.Stop();
        // Writes an extra G-code file when the machine asks for one, except for the CWS format,
        // whose own branch below writes its G-code.
        if (PrintSession.GetCurrentMachine().GCodeExportForDlp && PrintSession.GetCurrentMachine().SliceFormatId != SliceFormat.CWS)
        {
            sw.Restart();
            Logger.Write(totalNrOfFiles, PrintSession.GetCurrentMachine().exportfiles.Count,
                ResourceStrings.GetString204() + StringPool.GetString(313760844) + PrintSession.GetCurrentMachine().GcodeFilename + StringPool.GetString(313757229));
            // DLPSLA machines export from the Layer list through GCodeExporter. Other machine
            // types load the start, layer and end sections into GCodeExporter2 and write from the
            // slicejob built above.
            if (PrintSession.GetCurrentMachine().Type == MachineType.DLPSLA)
            {
                string exportFilePath = FilePath + FileSystemUtils.GetDirectorySeparator() + PrintSession.GetCurrentMachine().GcodeFilename;
                GCodeExporter ceExport = new GCodeExporter(null, null, exportFilePath, Slices);
                ceExport.SetActive(true);
                // For one white label, an extra job build is run on the folder. Its name takes the
                // slicer's item count rather than Slices.Count.
                if (UiTheme.GetWhiteLabel() == WhiteLabel.Axtra3d)
                {
                    string str = BuildJobName(PrintSession.GetCurrentPrintProfile(), PrintSession.GetCurrentMachine(), PrintSession.GetSlicer().ItemCount());
                    AppBridge.BuildJob(FilePath, str);
                }
            }
            else
            {
                GCodeExporter2 reprapSlaExporter = new GCodeExporter2(false);
                // A failed section load only adds a warning to the progress overlay, and writing
                // still goes ahead. The cast needs the active overlay to be a SliceJob2, which
                // Finish checks before it calls ExportJob.
                if (!reprapSlaExporter.LoadSections(
                        PrintSession.GetCurrentMachine().GCodeStart, PrintSession.GetCurrentMachine().GCodeLayer, PrintSession.GetCurrentMachine().GCodeEnd))
                {
                    ((SliceJob2)PrintSession.GetActiveOverlay()).WriteWarning(StringPool.GetString(313730619) + ResourceStrings.LocalizedString044());
                }

                reprapSlaExporter.WriteGCode(FilePath + FileSystemUtils.GetDirectorySeparator() + PrintSession.GetCurrentMachine().GcodeFilename, slicejob,
                    PrintSession.GetCurrentMachine(), PrintSession.GetCurrentPrintProfile());
            }

            sw.Stop();
            exportTimes.Add(PrintSession.GetCurrentMachine().GcodeFilename + StringPool.GetString(313760777) + sw.ElapsedMilliseconds);
        }

        /* CWS / CWSX export */
        if (PrintSession.GetCurrentMachine().SliceFormatId == SliceFormat.CWS)
        {
            // For CWS, writes the build config, the manifest built from slicejob and a G-code file
            // with a fixed pool name, all into FilePath.
            sw.Restart();
            Logger.Write(totalNrOfFiles, PrintSession.GetCurrentMachine().exportfiles.Count,
                ResourceStrings.GetString204() + StringPool.GetString(313730604));

            SliceBuildConfig sliceConfig = new SliceBuildConfig(PrintSession.GetCurrentPrintProfile(), PrintSession.GetCurrentMachine());
            sliceConfig.Save(FilePath + FileSystemUtils.GetDirectorySeparator());

            MiteZa.slicer.creationworkshop.manifest cwsmanifest =
                new MiteZa.slicer.creationworkshop.manifest(slicejob);
            cwsmanifest.Save(FilePath + FileSystemUtils.GetDirectorySeparator());

            GCodeExporter2 cwsTextFileExporter = new GCodeExporter2(true);

            string gcodefilename = StringPool.GetString(313730588);
            if (!cwsTextFileExporter.LoadSections(
                    PrintSession.GetCurrentMachine().GCodeStart, PrintSession.GetCurrentMachine().GCodeLayer, PrintSession.GetCurrentMachine().GCodeEnd))
            {
                ((SliceJob2)PrintSession.GetActiveOverlay()).WriteWarning(StringPool.GetString(313730619) + ResourceStrings.LocalizedString044());
            }

            cwsTextFileExporter.WriteGCode(FilePath + FileSystemUtils.GetDirectorySeparator() + gcodefilename, slicejob,
                PrintSession.GetCurrentMachine(), PrintSession.GetCurrentPrintProfile(), new SliceBuildConfig(PrintSession.GetCurrentPrintProfile(), PrintSession.GetCurrentMachine()));
            sw.Stop();
            exportTimes.Add(gcodefilename + StringPool.GetString(313760777) + sw.ElapsedMilliseconds);

        }
        else if (UiTheme.GetWhiteLabel() == WhiteLabel.Rensalix || UiTheme.GetWhiteLabel() == WhiteLabel.Sybelix || UiTheme.GetWhiteLabel() == WhiteLabel.Ixvetix)
        {
            sw.Restart();
            // For three white labels, writes a header file named after the output folder: a pool
            // string is removed from the folder name and a suffix appended. Any existing file with
            // that name is deleted first.
            SliceFileWriter rensalixExporter = new SliceFileWriter();

            string dmpfilename = FilePath + FileSystemUtils.GetDirectorySeparator() +
                                 ((new DirectoryInfo(FilePath + FileSystemUtils.GetDirectorySeparator())).Name).Replace(StringPool.GetString(313730561), string.Empty) +
                                 StringPool.GetString(313730802);

            if (File.Exists(dmpfilename)) File.Delete(dmpfilename);
            using (Stream stream = File.Create(dmpfilename))
            {
                rensalixExporter.WriteHeader(stream, PrintSession.GetCurrentPrintProfile(), PrintSession.GetCurrentMachine(), slicejob);
            }
            sw.Stop();
            exportTimes.Add(dmpfilename + StringPool.GetString(313760777) + sw.ElapsedMilliseconds);
        }
        else if (UiTheme.GetWhiteLabel() == WhiteLabel.ValbeNoCamMC || UiTheme.GetWhiteLabel() == WhiteLabel.Renvatix3D)
        {
            // For two white labels, images are renamed or deleted by extension. allowedextensions
            // starts with a default and gains each machine print profile's value for a named
            // custom variable, with the joining string removed and lower-cased. The current
            // profile's value, when set, selects the one extension to keep.
            sw.Restart();
            string bmpstr = StringPool.GetString(313730793);
            List<string> allowedextensions = new List<string> { bmpstr };
            foreach (var printprofile in PrintSession.GetCurrentMachine().printprofiles)
            {
                var cv = printprofile.customvalues.Where(a => a.PVVariableName != null).FirstOrDefault(a => a.PVVariableName.Equals(StringPool.GetString(313730456)));
                if (cv != null && !string.IsNullOrEmpty(cv.PVValue))
                {
                    CoreExtensions.AddIfMissing(allowedextensions, CoreExtensions.ToStringOrEmpty(cv.PVValue).Replace(StringPool.GetString(313757245), string.Empty).ToLower());
                }
            }

            var cvv = PrintSession.GetCurrentPrintProfile().customvalues.Where(a => a.PVVariableName != null)
                .FirstOrDefault(a => a.PVVariableName.Equals(StringPool.GetString(313730456)));
            if (cvv != null && !string.IsNullOrEmpty(cvv.PVValue))
            {
                bmpstr = CoreExtensions.ToStringOrEmpty(cvv.PVValue).Replace(StringPool.GetString(313757245), string.Empty).ToLower();
            }

            // Only the top folder is scanned. For example, with allowed extensions x and y and the
            // current profile giving y, files with extension y get a new extension, files with x
            // are deleted, and all other files stay.
            foreach (var fext in Directory.GetFiles(FilePath))
            {
                var ext = System.IO.Path.GetExtension(fext).ToLower().Replace(StringPool.GetString(313757245), string.Empty);
                if (allowedextensions.Contains(ext))
                {
                    if (ext.Equals(bmpstr))
                    {
                        string remfname = Path.ChangeExtension(fext, StringPool.GetString(313730780));
                        System.IO.File.Move(fext, remfname);
                    }
                    else
                    {
                        System.IO.File.Delete(fext);
                    }
                }
            }
            sw.Stop();
            exportTimes.Add(StringPool.GetString(313730771) + sw.ElapsedMilliseconds);

        }
        else if (UiTheme.GetWhiteLabel() == WhiteLabel.CalveDor || UiTheme.GetWhiteLabel() == WhiteLabel.AlbeRio ||
                 UiTheme.GetWhiteLabel() == WhiteLabel.CylaTec)
        {
            // For three more white labels, the profile and machine settings are written to a
            // fixed-name file in the folder.
            string lytfilename = FilePath + FileSystemUtils.GetDirectorySeparator() + StringPool.GetString(313730741);
            SettingsWriter talkexporter = new SettingsWriter();
            using (Stream str = File.Create(lytfilename))
            {
                talkexporter.WriteSettings(str, PrintSession.GetCurrentPrintProfile(), PrintSession.GetCurrentMachine());
            }
        }

        // This second pass runs once every other output exists. Only SliceLog entries do anything,
        // and only when the active overlay is a SliceJob2, which receives the collected timings
        // and then writes its report to the entry's path. The parent-folder step repeats the first
        // loop's, so nested log names work.
        foreach (MachineExportFile file in PrintSession.GetCurrentMachine().exportfiles)
        {
            // Make sure the directory of this file exists
            if (file.FFileName.Contains(StringPool.GetString(313769947)))
            {
                var directory = Path.GetDirectoryName(FilePath + FileSystemUtils.GetDirectorySeparator() + file.FFileName);
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
            }

            var path = FilePath + FileSystemUtils.GetDirectorySeparator() + file.FFileName;

            if (file.FTypeId == MachineExportFileType.SliceLog && PrintSession.GetActiveOverlay() != null)
            {
                if (PrintSession.GetActiveOverlay() is SliceJob2 progresswindow)
                {
                    progresswindow.SetExtraReportLines(exportTimes);
                    progresswindow.WriteReport(path);
                }
            }
        }
    }

    /// <summary>
    /// Does nothing when the name and stream counts differ. Each stream is written whole from
    /// position 0 and rewound afterwards, so it can be copied again. A target whose full path falls
    /// outside the output folder is skipped, and the index still advances so names and streams stay
    /// paired.
    /// </summary>
    public virtual void CopyStreamsToFiles()
    {
        if (GetFileNames().Count != GetStreams().Count)
        {
            return;
        }

        string baseFolder = Path.GetFullPath(FilePath + FileSystemUtils.GetDirectorySeparator());
        int ix = 0;
        foreach (MemoryStream currentfile in GetStreams())
        {
            string targetPath = FilePath + FileSystemUtils.GetDirectorySeparator() + GetFileNames()[ix];
            if (!IsInsideFolder(baseFolder, targetPath))
            {
                ix++;
                continue;
            }
            using (FileStream fs = new FileStream(targetPath, FileMode.Create))
            {
                currentfile.Position = 0;
                currentfile.CopyTo(fs);
                currentfile.Position = 0;
            }
            ix++;
        }
    }

    /// <summary>
    /// baseFolder is a full path ending in a separator, so a sibling such as 'outX' does not match
    /// 'out\'. The match ignores case, and the folder itself fails the length test. For example,
    /// with base 'C:\jobs\out\', 'C:\jobs\out\a.png' passes, while '..\b.png' resolves to
    /// 'C:\jobs\b.png' and fails.
    /// </summary>
    private static bool IsInsideFolder(string baseFolder, string targetPath)
    {
        string fullTarget = Path.GetFullPath(targetPath);
        return fullTarget.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase) && fullTarget.Length > baseFolder.Length;
    }

    /// <summary>
    /// This should be overriden if extraimages are needed.
    /// </summary>
    public virtual void OnBeforeSave()
    {
    }

    /// <summary>
    /// The pool string is removed from ZipExtension and a single copy is placed between FilePath
    /// and the extension, so the result is the same whether or not ZipExtension already contains
    /// it.
    /// </summary>
    public string GetZipPath()
    {
        return FilePath + StringPool.GetString(313757245) + ZipExtension.Replace(StringPool.GetString(313757245), string.Empty);
    }

    /// <summary>
    /// The SliceJob2 overlay check picks the path: during a slicing session the machine's export
    /// files are written through ExportJob, and otherwise the buffered streams are flushed.
    /// OnBeforeSave runs after either and before zipping, so any files it adds end up in the
    /// archive.
    /// </summary>
    public virtual void Finish()
    {
        if (PrintSession.GetActiveOverlay() != null && PrintSession.GetActiveOverlay() is SliceJob2)
        {
            ExportJob();
        }
        else
        {
            CopyStreamsToFiles();
        }

        OnBeforeSave();

        if (Zipped)
        {
            var fullPathAndZipExtension = GetZipPath();
            if (System.IO.File.Exists(fullPathAndZipExtension))
            {
                System.IO.File.Delete(fullPathAndZipExtension);
            }

            // An old archive is deleted first. The files are gathered recursively with a pool
            // search pattern and ordered by NaturalStringComparer before they are added.
            var files = Directory.GetFiles(FilePath, StringPool.GetString(313754959), SearchOption.AllDirectories).ToList();
            var filesArray = files.OrderBy(a => a, new NaturalStringComparer<string>(true)).ToArray();
            using (FileStream stream = new FileStream(fullPathAndZipExtension, FileMode.Create))
            {
                using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create))
                {
                    for (int i = 0; i < filesArray.Length; i++)
                    {
                        var directoryInfoFolderpath = new DirectoryInfo(FilePath);
                        var directoryInfo = new DirectoryInfo(Path.GetDirectoryName(filesArray[i]));

                        string savepath = string.Empty;
                        // Files in the top folder keep just their name. Deeper files are prefixed
                        // with only their immediate folder's name and a pool separator, so two
                        // levels of nesting collapse into one. A subfolder named like the top
                        // folder gets no prefix.
                        if (!(directoryInfoFolderpath.Name.Equals(directoryInfo.Name)))
                        {
                            savepath = directoryInfo.Name + StringPool.GetString(313761022);
                        }

                        string filenameWithExtension = Path.GetFileName(filesArray[i]);
                        zip.CreateEntryFromFile(filesArray[i], savepath + filenameWithExtension);

                        Logger.Write(i, filesArray.Length, ResourceStrings.ResourceString313698303() + StringPool.GetString(313760844) + ZipExtension + StringPool.GetString(313757229));
                    }
                }
            }
            // Failures while deleting are ignored; the archive has already been closed and is
            // complete at this point.
            if (GetDeleteFolderAfterZip())
            {
                try
                {
                    Directory.Delete(FilePath, true);
                }
                catch (Exception)
                {

                }
            }
        }
    }

    /// <summary>
    /// Cancellation is checked before each layer. When the callback returns true, Run returns at
    /// once without calling Finish, so a cancelled run writes no export files, no zip and does no
    /// folder cleanup.
    /// </summary>
    public virtual void Run(Func<bool> stake)
    {
        PrepareOutputFolder();
        for (int slice = 0; slice < Slices.Count; slice++)
        {
            if (stake.Invoke())
                return;
            ProcessLayer(slice);
            Logger.Write(slice, Slices.Count, ResourceStrings.GetString204() + StringPool.GetString(313757252) + ResourceStrings.ResourceText006());
        }

        Finish();
    }

    /// <summary>
    /// Starts from the machine's SliceJobName pattern and replaces pool-string placeholders with
    /// the slice count, machine name, layer thickness, scaled X pixel pitch, the current file name
    /// (only when one exists), today's date, the current time and the first sliceable model's name.
    /// The result then goes through a TemplateRenderer with the profile and the machine as sources.
    /// </summary>
    public static string BuildJobName(PrintProfile p, Machine m, int countofslices)
    {
        // For one white label with a non-empty data root, a fixed pool name is returned and the
        // pattern is ignored.
        if (UiTheme.GetWhiteLabel() == WhiteLabel.DordaNor && !string.IsNullOrEmpty(ModelCacheLoader.GetDataRoot()))
        {
            return StringPool.GetString(313730723);
        }
        var jobname = m.SliceJobName;
        jobname = jobname.Replace(StringPool.GetString(313730519), countofslices.ToString());
        jobname = jobname.Replace(StringPool.GetString(313730708), CoreExtensions.ToStringOrEmpty(m.Name));
        float value = p.LayerThickness;
        jobname = jobname.Replace(StringPool.GetString(313730323), value.ToString());
        jobname = jobname.Replace(StringPool.GetString(313730692), MachineHelpers.GetScaledPixelPitch(null).VectorX.ToString(StringPool.GetString(313730929)));
        var mchname = FileImportExport.GetCurrentFileName();
        if (!String.IsNullOrEmpty(mchname))
        {
            jobname = jobname.Replace(StringPool.GetString(313730918), mchname);
        }
        jobname = jobname.Replace(StringPool.GetString(313730559), DateTime.Now.Date.ToString(StringPool.GetString(313759889)));
        // In the time text, ':' is turned into '-' before substitution.
        jobname = jobname.Replace(StringPool.GetString(313730544), DateTime.Now.ToString(StringPool.GetString(313730533)).Replace(':', '-'));
        var cstl = PrintSession.GetSliceableModels(true);
        // The model-name placeholder is left in place when there are no sliceable models.
        if (cstl.Count() > 0)
        {
            jobname = jobname.Replace(StringPool.GetString(313730499), cstl.First().Name);
        }

        TemplateRenderer typeReferenceFinder = new TemplateRenderer(new[] { typeof(Machine), typeof(PrintProfile) });
        typeReferenceFinder.AddSource(p);
        typeReferenceFinder.AddSource(m);
        typeReferenceFinder.AppendText(jobname);
        return typeReferenceFinder.GetOutput();
    }

    /// <summary>
    /// Only layerNrOneBased is used, and only for the CWS format, where the name embeds the
    /// zero-based index formatted with a pool format string; for example, layer 1 gives index 0.
    /// Every other format gets a fixed pool name, and height, exposure time and suffix are ignored.
    /// </summary>
    public string GetLayerName(int layerNrOneBased, float layerHeight, int exposureTime, string suffix)
    {
        string s = StringPool.GetString(313730898);
        if (PrintSession.GetCurrentMachine().SliceFormatId == SliceFormat.CWS)
        {
            var sliceidx = layerNrOneBased - 1;
            s = StringPool.GetString(313730889) + sliceidx.ToString(StringPool.GetString(313730350)) + StringPool.GetString(313759914);
        }

        return s;
    }

    /// <summary>
    /// For zipped jobs FilePath is the archive. Each entry is offered to IsFileHandled first and
    /// goes to AddFile only if it was not handled. Cancelling returns at once, skipping
    /// OnAfterImport and the SliceCount update.
    /// </summary>
    public virtual void ImportFiles(Func<bool> stake)
    {
        // FilePath may be the base path or a file in case of a zip
        Logger.Write(0, 0, ResourceStrings.ResourceString313703345());

        if (Zipped)
        {
            using (ZipArchive zip = ZipFile.OpenRead(FilePath))
            {
                int fileCounter = 0;
                foreach (ZipArchiveEntry entry in zip.Entries)
                {
                    if (stake.Invoke())
                        return;
                    Logger.Write(fileCounter, zip.Entries.Count, ResourceStrings.ResourceString313703345());
                    using var stream = entry.Open();
                    if (!IsFileHandled(stream, entry.FullName))
                    {
                        AddFile(stream, entry.FullName);
                    }

                    fileCounter++;
                }
            }

            // After the archive is read, FilePath loses its last ZipExtension.Length + 1
            // characters, which are the extension and the character before it; a three-letter
            // extension, for example, removes four. A cancelled import never gets here, so
            // FilePath then still names the archive.
            FilePath = FilePath[0..^(ZipExtension.Length + 1)];
        }
        else
        {
            // For folders, only the files directly inside are read; subfolders are not visited.
            var files = Directory.GetFiles(FilePath);
            for (int i = 0; i < files.Length; i++)
            {
                if (stake.Invoke())
                    return;
                using (FileStream stream = new FileStream(files[i], FileMode.Open, FileAccess.Read))
                {
                    if (!IsFileHandled(stream, Path.GetFileName(files[i])))
                    {
                        AddFile(stream, Path.GetFileName(files[i]));
                    }
                }

                Logger.Write(i, files.Length, ResourceStrings.ResourceString313703345());
            }
        }

        OnAfterImport();
        // SliceCount reflects whatever Slices holds after OnAfterImport, which subclasses can use
        // to build their layers.
        SliceCount = Slices.Count;
    }

    protected virtual void OnAfterImport()
    {

    }

    /// <summary>
    /// Files with a certain name suffix on DLPSLA or SLA machines go straight to GCodeImporter,
    /// whose FinalizeImport runs on the main thread, and they are not buffered. Every other file is
    /// copied from the stream's current position into a new MemoryStream and appended with its
    /// name, keeping the two lists aligned.
    /// </summary>
    public virtual void AddFile(Stream stream, string name)
    {
        if (name.EndsWith(StringPool.GetString(313730864)))
        {
            if (PrintSession.GetCurrentMachine().Type == MachineType.DLPSLA || PrintSession.GetCurrentMachine().Type == MachineType.SLA)
            {
                GCodeImporter simport = new GCodeImporter((CompletionCallback)null, (ProgressCallback)null, stream, name);
                simport.SetActive(true);
                SelectionHelper.InvokeOnMain(() => simport.FinalizeImport());
                return;

            }
        }
        MemoryStream ms = new MemoryStream();
        stream.CopyTo(ms);
        GetStreams().Add(ms);
        GetFileNames().Add(name);
    }

    /// <summary>
    /// The default claims no file, so everything reaches AddFile; subclasses override this to
    /// consume entries themselves.
    /// </summary>
    public virtual bool IsFileHandled(Stream stream, string name)
    {
        return false;
    }

    /// <summary>
    /// Puts the pool string in front of filename unless it already occurs somewhere in it, drops
    /// one trailing separator from path, and joins the two with nothing between them. path must be
    /// non-empty, since Last() throws on an empty string.
    /// </summary>
    protected void SetFilePath(string path, string filename)
    {
        if (!filename.Contains(StringPool.GetString(313757245))) filename = StringPool.GetString(313757245) + filename;
        if (path.Last() == FileSystemUtils.GetDirectorySeparator()[0])
            path = path.Substring(0, path.Length - 1);

        var final = path + filename;
        FilePath = final;
    }

    /// <summary>
    /// Container formats write one file of their own type, the formats whose UiOption is hidden
    /// (the vendor print files); the others write image folders or a zip with the machine's zip
    /// extension.
    /// </summary>
    public static bool IsContainerFormat(SliceFormat format)
    {
        // A format without UiOptionAttribute counts as not being a container.
        return format.GetAttribute<UiOptionAttribute>()?.IsHidden ?? false;
    }

    /// <summary>
    /// Extension (without the dot) of the output: the format's own for a container format, else the
    /// zip extension given.
    /// </summary>
    public static string GetContainerExtension(SliceFormat format, string zipExtension)
    {
        // Container formats take the extension from the attribute's Description; all others get
        // zipExtension unchanged.
        return IsContainerFormat(format) ? format.GetAttribute<UiOptionAttribute>().Description : zipExtension;
    }

    /// <summary>
    /// Returns exactly what GetContainerExtension returns.
    /// </summary>
    public static string GetOutputFileName(SliceFormat format, string zipExtension) => GetContainerExtension(format, zipExtension);

    /// <summary>
    /// Chooses the job type for an existing file or folder. The first branch treats the input as
    /// multi-file content when forced, or when it is a valid zip whose name ends with none of five
    /// pool suffixes. Zips with those suffixes fall to the second branch, which picks by the file's
    /// own extension. The method returns null when nothing matches.
    /// </summary>
    public static PrintJob CreateFromFile(string fileName, bool forced)
    {
        bool Archive = false;
        string ArchiveExtension = null;
        List<string> fileNames = new List<string>();
        Dictionary<string, int> extensionCounts = new Dictionary<string, int>();

        if (forced || (FileSystemUtils.IsValidZipArchive(fileName) && !fileName.EndsWith(StringPool.GetString(313769262)) &&
                  !fileName.EndsWith(StringPool.GetString(313730853)) &&
                  !fileName.EndsWith(StringPool.GetString(313730840)) &&
                  !fileName.EndsWith(StringPool.GetString(313730828)) &&
                  !fileName.EndsWith(StringPool.GetString(313730816))))
        {
            // In the forced case, a path that is not a valid zip is read as a folder. Entry names
            // are converted to the platform separator, but only their extensions are used after
            // this point.
            if (FileSystemUtils.IsValidZipArchive(fileName))
            {
                using (var zipFile = ZipFile.OpenRead(fileName))
                {
                    foreach (ZipArchiveEntry e in zipFile.Entries)
                    {
                        fileNames.Add(e.FullName.Replace(StringPool.GetString(313761022), FileSystemUtils.GetDirectorySeparator()));
                    }
                }

                Archive = true;
                ArchiveExtension = FileSystemUtils.GetNormalizedExtension(fileName);
            }
            else
            {
                fileNames.AddRange(Directory.GetFiles(fileName));
            }

            // extensionCounts maps each normalized extension to the number of listed files that
            // have it.
            foreach (var file in fileNames)
            {
                var ext = FileSystemUtils.GetNormalizedExtension(file);
                if (!extensionCounts.ContainsKey(ext))
                {
                    extensionCounts.Add(ext, 1);
                }
                else
                {
                    extensionCounts[ext] += 1;
                }
            }

            PrintJob printJob = null;
            // The archive extension is tested first; then extension presence is tested in a fixed
            // order. Three extensions map to null, so content containing them yields no job even
            // if a later test would match.
            if (!string.IsNullOrEmpty(ArchiveExtension) && ArchiveExtension.Equals(StringPool.GetString(313754037)))
            {
                printJob = new ReportPage(fileName);
            }
            else if (!string.IsNullOrEmpty(ArchiveExtension) && ArchiveExtension.Equals(StringPool.GetString(313731060)))
            {
                printJob = new SliceExportJob(fileName);
            }
            else if (extensionCounts.ContainsKey(StringPool.GetString(313753853)))
            {
                printJob = null;
            }
            else if (extensionCounts.ContainsKey(StringPool.GetString(313753762)))
            {
                printJob = null;
            }
            else if (extensionCounts.ContainsKey(StringPool.GetString(313753822)))
            {
                printJob = null;
            }
            else if (extensionCounts.ContainsKey(StringPool.GetString(313731050)))
            {
                printJob = new SwathPrintDocument(fileName);
            }
            else if (extensionCounts.ContainsKey(StringPool.GetString(313731040)) || extensionCounts.ContainsKey(StringPool.GetString(313731031)))
            {
                printJob = new SliceExportDocument(fileName);
            }
            else if (extensionCounts.ContainsKey(StringPool.GetString(313754229)) && extensionCounts[StringPool.GetString(313754229)] > 3)
            {
                // This last test needs more than three files with the extension: four qualify,
                // while three give null.
                printJob = new SliceExporter(fileName);
            }

            // Zip settings are copied only when a job was made from an archive, so ImportFiles
            // opens it as one.
            if (Archive && printJob != null)
            {
                printJob.Zipped = true;
                printJob.ZipExtension = ArchiveExtension;
            }

            return printJob;
        }
        else
        {
            string fileExtension = FileSystemUtils.GetNormalizedExtension(fileName);
            // For this extension, the header's second 32-bit integer selects the reader: a value
            // above 2 gives CtbProject, otherwise ResinPrintFile, so 3 gives CtbProject. The first
            // integer is read and discarded.
            if (fileExtension.Equals(StringPool.GetString(313772335)))
            {
                int version = 0;
                using (FileStream fs = new FileStream(fileName, FileMode.Open))
                using (BinaryReader reader = new BinaryReader(fs))
                {
                    reader.ReadInt32();
                    version = reader.ReadInt32();
                }
                if (version > 2) return new CtbProject(fileName);
                return new ResinPrintFile(fileName);
            }

            if (fileExtension.Equals(StringPool.GetString(313771818)))
            {
                return new PrintJobFile(fileName);
            }

            if (fileExtension.Equals(StringPool.GetString(313770502)))
            {
                return new CxdlpFile(fileName);
            }

            if (fileExtension.Equals(StringPool.GetString(313770891)))
            {
                return new ResinPrintFile2(fileName);
            }

            if (fileExtension.Equals(StringPool.GetString(313770536)))
            {
                return new ResinFileExporter(fileName);
            }

            if (fileExtension.Equals(StringPool.GetString(313771785)) || fileExtension.Equals(StringPool.GetString(313770578)))
            {
                return new SliceFile2(fileName);
            }

            if (fileExtension.Equals(StringPool.GetString(313771999)))
            {
                return new ResinSliceFile(fileName);
            }

            if (fileExtension.Equals(StringPool.GetString(313770718)))
            {
                return new ModelDocument(fileName);
            }

            if (fileExtension.Equals(StringPool.GetString(313771955)))
            {
                return new ResinPrintFile3(fileName);
            }

            if (fileExtension.Equals(StringPool.GetString(313770933)) || fileExtension.Equals(StringPool.GetString(313770972)))
            {
                return new CbddlpDecoder(fileName);
            }

            if (fileExtension.Equals(StringPool.GetString(313771919)) || fileExtension.Equals(StringPool.GetString(313770083)) || fileExtension.Equals(StringPool.GetString(313769995)) ||
                fileExtension.Equals(StringPool.GetString(313770043)) || fileExtension.Equals(StringPool.GetString(313770202)) || fileExtension.Equals(StringPool.GetString(313770154)) || fileExtension.Equals(StringPool.GetString(313770362)) || fileExtension.Equals(StringPool.GetString(313770680)) || fileExtension.Equals(StringPool.GetString(313770641)) || fileExtension.Equals(StringPool.GetString(313770853)) || fileExtension.Equals(StringPool.GetString(313770811)) || fileExtension.Equals(StringPool.GetString(313770312)) || fileExtension.Equals(StringPool.GetString(313770272)) || fileExtension.Equals(StringPool.GetString(313770493)) || fileExtension.Equals(StringPool.GetString(313731021)) || fileExtension.Equals(StringPool.GetString(313770413)) || fileExtension.Equals(StringPool.GetString(313770451)) || fileExtension.Equals(StringPool.GetString(313770623)) || fileExtension.Equals(StringPool.GetString(313770764)))
            {
                return new SliceFile(fileName);
            }

            if (fileExtension.Equals(StringPool.GetString(313777247)) || fileExtension.Equals(StringPool.GetString(313777178)) || fileExtension.Equals(StringPool.GetString(313777214)) || fileExtension.Equals(StringPool.GetString(313731011)))
            {
                return new AnycubicZipJob(fileName);
            }

            if (fileExtension.Equals(StringPool.GetString(313777398)))
            {
                return new SliceFile(fileName);
            }

            if (fileExtension.Equals(StringPool.GetString(313755617)))
            {
                return new WelbeTiaExportJob(fileName);
            }
        }

        return null;
    }

    /// <summary>
    /// Maps the machine's SliceFormatId to a concrete job built for writing, and returns null for
    /// ids not listed. A missing preview bitmap is replaced with a new blank 1024 x 768 one.
    /// </summary>
    public static PrintJob Create(string filePath, Machine machine, PrintProfile printProfile, SKBitmap bitmap, int imageWidth, float imageHeight)
    {
        PrintJob printJob = null;
        if (bitmap == null)
        {
            bitmap = new SKBitmap(1024, 768, false);
        }

        if (machine.SliceFormatId == SliceFormat.CTB)
        {
            printJob = new ResinPrintFile(2, filePath, machine, printProfile, bitmap, imageWidth, imageHeight);
        }
        else if (machine.SliceFormatId == SliceFormat.CXDLP || machine.SliceFormatId == SliceFormat.CXDLP_V3)
        {
            printJob = new CxdlpFile(filePath, machine, printProfile, bitmap, imageWidth, imageHeight);
        }
        else if (machine.SliceFormatId == SliceFormat.CXDLP_V4)
        {
            printJob = new ResinPrintFile2(filePath, machine, printProfile, bitmap, imageWidth, imageHeight);
        }
        else if (machine.SliceFormatId == SliceFormat.CTBSdk)
        {
            printJob = new CtbProject(filePath, machine, printProfile, bitmap, imageWidth, imageHeight);
        }
        else if (machine.SliceFormatId == default(SliceFormat) || machine.SliceFormatId == SliceFormat.Png24 || machine.SliceFormatId == SliceFormat.Png32 || machine.SliceFormatId == SliceFormat.Png24_MonoScreenXDir)
        {
            // The default SliceFormat value is handled together with the PNG formats by
            // SliceExporter.
            printJob = new SliceExporter(filePath, machine, printProfile, bitmap, imageWidth, imageHeight);
        }
        else if (machine.SliceFormatId == SliceFormat.PulseSlicer_RAV)
        {
            printJob = new SliceExportJob(filePath, machine, printProfile, bitmap, imageWidth, imageHeight);
        }
        else if (machine.SliceFormatId == SliceFormat.CWS)
        {
            printJob = new ReportPage(filePath, machine, printProfile, bitmap, imageWidth, imageHeight);
        }
        else if (machine.SliceFormatId == SliceFormat.ThreeWn)
        {
            printJob = new ResinFileExporter(filePath, machine, printProfile, bitmap, imageWidth, imageHeight);
        }
        else if (machine.SliceFormatId == SliceFormat.Photon || machine.SliceFormatId == SliceFormat.Photon_V2 || machine.SliceFormatId == SliceFormat.Cbddlp || machine.SliceFormatId == SliceFormat.Cbddlp_V2)
        {
            printJob = new SliceFile2(filePath, machine, printProfile, bitmap, imageWidth, imageHeight);
        }
        else if (machine.SliceFormatId == SliceFormat.PhotonS)
        {
            printJob = new ResinSliceFile(filePath, machine, printProfile, bitmap, imageWidth, imageHeight);
        }
        else if (machine.SliceFormatId == SliceFormat.PWS)
        {
            printJob = new ResinPrintFile3(filePath, machine, printProfile, bitmap, imageWidth, imageHeight);
        }
        else if (machine.SliceFormatId == SliceFormat.PW0 ||
                 machine.SliceFormatId == SliceFormat.PWMS ||
                 machine.SliceFormatId == SliceFormat.PWMO ||
                 machine.SliceFormatId == SliceFormat.PMSQ ||
                 machine.SliceFormatId == SliceFormat.PWMA ||
                 machine.SliceFormatId == SliceFormat.PWMB ||
                 machine.SliceFormatId == SliceFormat.PM3 ||
                 machine.SliceFormatId == SliceFormat.PM3M ||
                 machine.SliceFormatId == SliceFormat.PWU ||
                 machine.SliceFormatId == SliceFormat.DL2P ||
                 machine.SliceFormatId == SliceFormat.PM3R ||
                 machine.SliceFormatId == SliceFormat.PMX2 ||
                 machine.SliceFormatId == SliceFormat.PM3N ||
                 machine.SliceFormatId == SliceFormat.PM5 ||
                 machine.SliceFormatId == SliceFormat.PM5S ||
                 machine.SliceFormatId == SliceFormat.PX6S ||
                 machine.SliceFormatId == SliceFormat.PWMX ||
                 machine.SliceFormatId == SliceFormat.M5SP)
        {
            printJob = new SliceFile(filePath, machine, printProfile, bitmap, imageWidth, imageHeight);
        }
        else if (machine.SliceFormatId == SliceFormat.PWSZ)
        {
            // One class serves both zip variants; the final argument is true only for the vector
            // variant.
            printJob = new AnycubicZipJob(filePath, machine, printProfile, bitmap, imageWidth, imageHeight, false);

        }
        else if (machine.SliceFormatId == SliceFormat.PWSZ_Vector)
        {
            printJob = new AnycubicZipJob(filePath, machine, printProfile, bitmap, imageWidth, imageHeight, true);
        }
        else if (machine.SliceFormatId == SliceFormat.PW0_Anycubic)
        {
            printJob = new SliceFile(filePath, machine, printProfile, bitmap, imageWidth, imageHeight);
        }
        else if (machine.SliceFormatId == SliceFormat.PWS_Anycubic)
        {
            printJob = new ResinPrintFile3(filePath, machine, printProfile, bitmap, imageWidth, imageHeight);
        }
        else if (machine.SliceFormatId == SliceFormat.PHZ_SonicMini)
        {
            printJob = new PrintJobFile(filePath, machine, printProfile, bitmap, imageWidth, imageHeight);
        }
        else if (machine.SliceFormatId == SliceFormat.Slc)
        {
            printJob = new BatchExportJob(filePath, machine, printProfile, bitmap, imageWidth, imageHeight);
        }
        else if (machine.SliceFormatId == SliceFormat.CLI)
        {
            printJob = new SliceExportJob2(filePath, machine, printProfile, bitmap, imageWidth, imageHeight);
        }
        else if (machine.SliceFormatId == SliceFormat.Svg)
        {
            printJob = new SvgExportJob(filePath, machine, printProfile, bitmap, imageWidth, imageHeight);
        }
        else if (machine.SliceFormatId == SliceFormat.GCode_SLA)
        {
            printJob = new GcodeExportJob(filePath, machine, printProfile, bitmap, imageWidth, imageHeight);
        }
        else if (machine.SliceFormatId == SliceFormat.Tiff1
            || machine.SliceFormatId == SliceFormat.Tiff1_Reversed
            || machine.SliceFormatId == SliceFormat.Tiff8
            || machine.SliceFormatId == SliceFormat.Tiff8_Reversed)
        {
            printJob = new SliceExportDocument(filePath, machine, printProfile, bitmap, imageWidth, imageHeight);
        }
        else if (machine.SliceFormatId == SliceFormat.Bmp1 || machine.SliceFormatId == SliceFormat.Bmp1_Reversed)
        {
            printJob = new BmpExportDocument(filePath, machine, printProfile, bitmap, imageWidth, imageHeight);
        }
        else if (machine.SliceFormatId == SliceFormat.CHF)
        {
            printJob = new SwathPrintDocument(filePath, machine, printProfile, bitmap, imageWidth, imageHeight);
        }
        else if (machine.SliceFormatId == SliceFormat.OSF)
        {
            printJob = new ModelDocument(filePath, machine, printProfile, bitmap, imageWidth, imageHeight);
        }
        else if (machine.SliceFormatId == SliceFormat.GOO || machine.SliceFormatId == SliceFormat.PRZ)
        {
            printJob = new CbddlpDecoder(filePath, machine, printProfile, bitmap, imageWidth, imageHeight);
        }
        else if (machine.SliceFormatId == SliceFormat.Welbetia_3MF)
        {
            printJob = new WelbeTiaExportJob(filePath, machine, printProfile, bitmap, imageWidth, imageHeight);
        }

        return printJob;
    }

    #region IDisposable

    /// <summary>
    /// Disposes and clears only the preview bitmaps; the buffered MemoryStreams stay in their list.
    /// </summary>
    public void Dispose()
    {
        foreach (var c in GetBitmaps())
        {
            c.Dispose();
        }
        GetBitmaps().Clear();
    }
    #endregion
    #endregion //functions
}
